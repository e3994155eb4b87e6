/// <summary>
/// Each statistic uses one of these rules to decide its tooltip visibility.
/// </summary>
public enum StatisticDisplayRule
{
    // Show this statistic in the tooltip at all times.
    AlwaysShow,

    // Determine whether the tooltip should display this statistic by comparing it to its base value.
    CareIfNotDefault,

    // Determine whether the tooltip should display this statistic by comparing it to its base value with an inequality (>=).
    CareIfBonus
}
