/*
 * Tracks one currency amount that is kept between zero and a maximum, and notifies OnValueChanged
 * after every Adjust. TrySpend checks CanAfford before it deducts.
 */
using System;
using UnityEngine;

[Serializable]
public class CurrencyProfile
{
	public int Value;

	public Action<int> OnValueChanged;

	/// <summary>
	/// Serialized so the cap survives a JSON save and load even though the field is private.
	/// </summary>
	[SerializeField] private int _max;

	public CurrencyProfile(int startingValue, int maximumValue)
	{
		Value = startingValue;
		_max = maximumValue;
	}

	public void Adjust(int amount)
	{
		if (amount > 0)
		{
			// Gains are capped at _max; e.g. Value 8, max 10 and Adjust(5) give 10. Losses and
			// zero stop at 0.
			Value = Mathf.Min(Value + amount, _max);
		}
		else
		{
			Value = Mathf.Max(Value + amount, 0);
		}
		OnValueChanged?.Invoke(Value);
	}

	public bool CanAfford(int cost)
	{
		return Value >= cost;
	}

	public bool TrySpend(int cost)
	{
		if (!CanAfford(cost))
		{
			return false;
		}
		Adjust(-cost);
		return true;
	}
}
