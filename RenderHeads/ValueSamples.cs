/*
 * Keeps a fixed-size ring buffer of float samples and recomputes summary statistics each time a
 * value is added. AddValue writes into the slot at the write index and keeps running sums of
 * values and squares. It then refreshes the weighted average, advances the index and rescans for
 * average, minimum and maximum, so the read-only properties are always current after each add.
 * Before the buffer fills, the samples sit in the first slots; afterwards the oldest slot is
 * overwritten. Changing MaxSamples discards all samples.
 */
using System;
using System.Linq;

namespace RenderHeads
{
    public class ValueSamples
    {
        /// <summary>
        /// Ring buffer of MaxSamples slots; m_valuesIndex is the next slot to write.
        /// </summary>
        private float[] m_values;
        private int m_valuesIndex;
        private float m_valuesTotal;
        private float m_valuesSquaredTotal;
        private int m_maxSamples;
        private int m_totalSamples;

        /// <summary>
        /// Decay factor for older samples in the weighted average, 0.666 by default.
        /// </summary>
        private float m_weightScale;

        private bool m_exponentialWeighting;

        private float m_average;
        private float m_weightedAverage;
        private float m_minimum;
        private float m_maximum;

        public int MaxSamples
        {
            get { return m_maxSamples; }
            set { m_maxSamples = value; Clear(); }
        }

        public int CollectedSamples
        {
            get { return m_totalSamples; }
        }

        public float Average
        {
            get { return m_average; }
        }

        public float WeightedAverage
        {
            get { return m_weightedAverage; }
        }

        public float WeightScale
        {
            get { return m_weightScale; }
            set { m_weightScale = value; }
        }

        public float Current
        {
            // m_valuesIndex points at the next slot to be written, so the newest value is the slot
            // before it.
            get { return m_values[(m_valuesIndex + m_maxSamples - 1) % m_maxSamples]; }
        }

        public float[] Values
        {
            get { return m_values; }
        }

        public float Minimum
        {
            get { return m_minimum; }
        }

        public float Maximum
        {
            get { return m_maximum; }
        }

        public float RMS
        {
            // Uses the running sum of squares, so it covers exactly the samples still in the
            // buffer.
            get { return (float)Math.Sqrt(m_valuesSquaredTotal / m_totalSamples); }
        }

        public float StandardDeviation
        {
            // The mean of the squares less the square of the mean; rounding can leave it just
            // below zero for equal samples.
            get { return (float)Math.Sqrt(Math.Max(0, RMS * RMS - Average * Average)); }
        }

        public float Range
        {
            get { return m_maximum - m_minimum; }
        }

        public ValueSamples(int maxSamples)
        {
            m_exponentialWeighting = true;
            m_weightScale = 0.666f;
            m_maxSamples = maxSamples;
            Clear();
        }

        public ValueSamples()
        {
            m_exponentialWeighting = true;
            m_weightScale = 0.666f;
            m_maxSamples = 128;
            Clear();
        }

        public void Clear()
        {
            m_totalSamples = 0;
            m_valuesIndex = 0;
            m_valuesTotal = 0;
            m_valuesSquaredTotal = 0;
            m_values = new float[m_maxSamples];
        }

        /// <summary>
        /// Index 0 is the newest sample, 1 the one before, and so on. For example, after three adds
        /// the write index is 3, so index 0 reads slot 2 and index 2 reads slot 0.
        /// </summary>
        public float GetOrderedValues(int index)
        {
            index = m_valuesIndex - 1 - index;
            while (index < 0)
            {
                index += m_totalSamples;
            }

            return m_values[index];
        }

        /// <summary>
        /// Runs inside AddValue before the index advances, so m_valuesIndex still points at the
        /// newest value.
        /// </summary>
        private void CalculateWeightedAverage()
        {
            float total = 0.0f;
            float weightTotal = 0;

            if (m_exponentialWeighting)
            {
                float exponentialWeight = m_weightScale;

                // Older samples get weights 0.666, then its square 0.4436, then that squared,
                // falling off very quickly. For newest 10, then 4, then 1: total 10 + 2.664 +
                // 0.4436 = 13.11 over weights 2.1096, giving about 6.21.
                for (int i = 1; i < m_totalSamples; i++)
                {
                    int index = m_valuesIndex - i;
                    while (index < 0)
                    {
                        index += m_totalSamples;
                    }

                    total += m_values[index] * exponentialWeight;
                    weightTotal += exponentialWeight;

                    exponentialWeight *= exponentialWeight;
                }

                // The newest value is added last with a weight of 1.
                total += m_values[m_valuesIndex];
                weightTotal++;
            }
            else
            {
                // Weights start at 1 for the newest sample and are multiplied by the scale for
                // each older one: 1, 0.666, 0.4436 and so on.
                float linearWeight = 1;

                for (int i = 0; i < m_totalSamples; i++)
                {
                    int index = m_valuesIndex - i;
                    while (index < 0)
                    {
                        index += m_totalSamples;
                    }

                    total += m_values[index] * linearWeight;
                    weightTotal += linearWeight;
                    linearWeight *= m_weightScale;
                }
            }

            m_weightedAverage = total / weightTotal;
        }

        /// <summary>
        /// Only the collected samples are scanned; before the buffer is full they fill the first
        /// slots.
        /// </summary>
        private void CalculateMinimum()
        {
            m_minimum = float.MaxValue;

            foreach (float sample in m_values.Take(m_totalSamples))
            {
                m_minimum = Math.Min(m_minimum, sample);
            }
        }

        private void CalculateMaximum()
        {
            m_maximum = float.MinValue;

            foreach (float sample in m_values.Take(m_totalSamples))
            {
                m_maximum = Math.Max(m_maximum, sample);
            }
        }

        /// <summary>
        /// Appends a predicted sample 70% of the way along the average step from the newest value.
        /// For a newest value of 10 and an average step of 2 it adds 11.4. A zero step, including
        /// fewer than two samples, adds nothing.
        /// </summary>
        public void ExtrapolateNextValue()
        {
            float averageIncrement = AverageDifference();
            if (averageIncrement == 0)
            {
                return;
            }

            int index = m_valuesIndex - 1;
            while (index < 0)
            {
                index += m_totalSamples;
            }

            float t = 0.7f;
            float oldValue = m_values[index];
            float newValue = oldValue + averageIncrement;
            AddValue(Lerp(oldValue, newValue, t));
        }

        float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        /// <summary>
        /// The consecutive differences telescope to (newest − oldest) / (count − 1). For 2, 5, 11
        /// that gives (11 − 2) / 2 = 4.5.
        /// </summary>
        public float AverageDifference()
        {
            if (m_totalSamples < 2)
            {
                return 0;
            }

            float totalDifference = 0;

            for (int i = 1; i < m_totalSamples; i++)
            {
                int index1 = m_valuesIndex - i;
                int index2 = index1 - 1;
                while (index1 < 0)
                {
                    index1 += m_totalSamples;
                }

                while (index2 < 0)
                {
                    index2 += m_totalSamples;
                }

                float difference = m_values[index1] - m_values[index2];
                
                totalDifference += difference;
            }

            return totalDifference / (m_totalSamples - 1);
        }

        public void AddValue(float value)
        {
            // The count stops at MaxSamples; from then on each add replaces the oldest sample.
            if (m_totalSamples < m_maxSamples)
            {
                ++m_totalSamples;
            }

            // Removing the overwritten value keeps the running sums limited to the buffer. Before
            // it fills, the slot is still zero, so nothing changes.
            float oldValue = m_values[m_valuesIndex];
            m_valuesTotal -= oldValue;
            m_valuesSquaredTotal -= oldValue * oldValue;

            m_values[m_valuesIndex] = value;
            m_valuesTotal += value;
            m_valuesSquaredTotal += value * value;
            CalculateWeightedAverage();

            // The index wraps to 0 after the last slot; for 128 slots, slot 127 is followed by
            // slot 0.
            m_valuesIndex = (m_valuesIndex + 1) % m_maxSamples;

            m_average = m_valuesTotal / m_totalSamples;
            CalculateMinimum();
            CalculateMaximum();
        }

        public override string ToString()
        {
            // Produces "~average  minimum -> maximum" with two decimals.
            return string.Format("~{0:0.00}  {1:0.00} -> {2:0.00}", m_average, m_minimum, m_maximum);
        }
    }
}
