/*
 * A serializable min and max pair that can produce random values within its bounds.
 */
using System;
using UnityEngine;

[Serializable]
public class FloatRange
{
    public float _minValue;
    public float _maxValue;

    public FloatRange() { }

    public FloatRange(float min, float max)
    {
        _minValue = min;
        _maxValue = max;
    }

    public FloatRange(FloatRange copy)
    {
        this._minValue = copy._minValue;
        this._maxValue = copy._maxValue;
    }

    public float GetRandomValue(System.Random rand = null, float roundVal = 1.0f)
    {
        if (rand != null)
        {
            // With rand, the value is in [min, max) and then rounded to steps of 1/roundVal. E.g.
            // min 2, max 5, NextDouble 0.37 gives 3.11, which becomes 3 with roundVal 1 and 3.1
            // with roundVal 10. A roundVal of 0 or below skips rounding.
            float value = (_maxValue - _minValue) * (float)rand.NextDouble() + _minValue;

            if (roundVal > 0.0f)
            {
                value = Mathf.Round(value * roundVal) / roundVal;
            }

            return value;
        }
        else
        {
            // Without rand, roundVal is ignored and the value comes from Unity's shared random
            // state.
            return UnityEngine.Random.Range(_minValue, _maxValue);
        }
    }
}
