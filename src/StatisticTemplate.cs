/*
 * Asset describing one statistic: its display settings, its default value and optional bounds on
 * bonus values.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "*** SCHEMA/Stat Template",  order = 9999)]
public class StatisticTemplate : ScriptableObject
{
	public Statistic RelatedStatistic;
	public string DisplayName;

	public bool NeighouringChipsAddAsPercentage;

	public float DefaultValue;

	public bool GlobalOnly;
	public bool HideOnGlobalStatsTip;

	[Space]
	public StatisticDisplayRule StatDisplayRule;
	public bool DisplayBaseAsPercentage;
	public bool DisplayBonusAsPercentage;

	[Space]
	[SerializeField] private bool _hasMinCap; 
	[SerializeField] private float _minCap;
	[SerializeField] private bool _hasMaxCap;
	[SerializeField] private float _maxCap;
	public bool NegativeIsBetter;

	public bool IsBonusCapped(float value)
	{
		// A value equal to a bound counts as capped. With a max cap of 100, a value of 100 is
		// capped, though ClampBonusValue returns it unchanged.
		if ((_hasMinCap && value <= _minCap) || (_hasMaxCap && value >= _maxCap))
		{
			return true;
		}
		return false;
	}

	public float ClampBonusValue(float value)
	{
		// A bound applies only when its flag is set, and the min bound is checked first.
		if (_hasMinCap && value < _minCap)
		{
			return _minCap;
		}

		if (_hasMaxCap && value > _maxCap)
		{
			return _maxCap;
		}

		return value;
	}
}
