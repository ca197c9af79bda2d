/*
 * Keeps a fixed number of float buckets counting samples in the 0..1 range. AddSample maps a value
 * to a bucket and counts it. FindPeak, GetMean, GetMin and GetMax map bucket indices back to
 * values in (0,1]. The smoothing filters, ZeroBelow, ZeroRange, RemoveIslands and Normalise
 * rewrite the buckets in place. The sample count is kept apart from the buckets, so after
 * reshaping it need not match their total.
 */
using System;
using System.Collections.Generic;

namespace RenderHeads.GPUImage
{
    public class HistogramChannel : ICloneable
    {
        uint m_numBuckets;
        uint m_sampleCount;
        float[] m_buckets;

        /// <summary>
        /// Returns the live array, not a copy. Clear replaces the array, so a reference taken
        /// earlier stops tracking the channel.
        /// </summary>
        public float[] Values
        {
            get { return m_buckets; }
        }
        public uint NumBuckets
        {
            get { return m_numBuckets; }
        }
        public uint NumSamples
        {
            get { return m_sampleCount; }
        }

        public HistogramChannel(uint numBuckets)
        {
            m_numBuckets = numBuckets;
            Clear();
        }

        public object Clone()
        {
            HistogramChannel newHist = new HistogramChannel(m_numBuckets);
            // Buckets are copied so the clone and the original can be reshaped independently.
            newHist.m_buckets = (float[])m_buckets.Clone();
            newHist.m_sampleCount = m_sampleCount;
            return newHist;
        }

        public void Clear()
        {
            m_sampleCount = 0;
            m_buckets = new float[m_numBuckets];
        }

        public void AddSample(float val)
        {
            // Values must lie in 0..1, because the index is the value times N-1, truncated. With
            // 256 buckets, 0.5 goes to bucket 127 and 1.0 to bucket 255. Anything that truncates
            // outside 0..N-1 throws IndexOutOfRangeException.
            int bucketIndex = ValueToBucketIndex(val);
            m_buckets[bucketIndex]++;
            m_sampleCount++;
        }

        public float GetValueNormalised(UInt32 index)
        {
            // The result is relative to the tallest bucket; if every bucket is 0, it is NaN.
            return m_buckets[index] / GetMaxValue();
        }

        /// <summary>
        /// Returns the value of the tallest bucket strictly above threshold, taking the earliest on
        /// a tie, or 0 when none qualifies. A real bucket never maps to 0, so 0 means no peak.
        /// </summary>
        public float FindPeak(float threshold)
        {
            int peakIndex = FindPeakIndex(threshold);
            if (peakIndex >= 0)
            {
                return BucketIndexToValue(peakIndex);
            }
            else
            {
                return 0.0f;
            }
        }
        
        /// <summary>
        /// rangeMin is inclusive and rangeMax exclusive, both bucket indices with no bounds check.
        /// peakValue gets the peak bucket's height, or float.MinValue when no bucket in range
        /// exceeds threshold.
        /// </summary>
        public float FindPeakInRange(float threshold, int rangeMin, int rangeMax, out float peakValue)
        {
            int peakIndex = FindPeakIndex(threshold, rangeMin, rangeMax, out peakValue);
            if(peakIndex >= 0)
            {
                return BucketIndexToValue(peakIndex);
            }
            else
            {
                return 0.0f;
            }
        }

        private UInt32 GetMeanIndex()
        {
            float mean = 0;
            // Count-weighted average index, truncated; with no samples it is 0. For buckets
            // {0,2,2} and 4 samples, (0+2+4)/4 = 1.5, giving index 1.
            if (m_sampleCount > 0)
            {
                for (int i = 0; i < m_buckets.Length; i++)
                {
                    mean += m_buckets[i] * i;
                }
                mean /= m_sampleCount;
            }
            return (UInt32)mean;
        }

        public float GetMean()
        {
            UInt32 meanIndex = GetMeanIndex();
            return BucketIndexToValue((int)meanIndex);
        }

        private float HannWeight(float n, float N)
        {
            // With N = 5 (window 2), the weights are 0, 0.5, 1, 0.5, 0, so the outer taps carry no
            // weight. N must exceed 1, or the divisor is zero.
            return (0.5f * (1 - (float)Math.Cos(2 * (float)Math.PI * n / (N - 1))));
        }

        private float TriangleWeight(float n, float N)
        {
            // Weight is 1 - |n-M|/M around the centre M; N = 5 gives 0, 0.5, 1, 0.5, 0.
            float M = (N - 1) / 2.0f;
            return (1.0f / M) * (M - Math.Abs(n - M));
        }

        private float MedianOdd(float[] values)
        {
            // Sorts the caller's array in place. For an even length, index (len-1)/2 picks the
            // lower of the two middle values.
            Array.Sort(values);
            int index = (values.Length - 1) / 2;
            return values[index];
        }

        public void SmoothMedianFilter(int windowSize, bool wrap)
        {
            // Neighbours are read from this copy so buckets already filtered in this pass do not
            // feed later ones.
            float[] newBuckets = (float[])m_buckets.Clone();
            float[] values = new float[(windowSize * 2) + 1];
            for (int i = 0; i < m_buckets.Length; i++)
            {
                if (wrap == true)
                {
                    int k = 0;
                    for (int j = -windowSize; j <= windowSize; j++)
                    {
                        // Wrapping adds the length once or takes a modulus, so windowSize must not
                        // exceed the bucket count.
                        int xi = j + i;
                        if (xi < 0)
                        {
                            xi = xi + m_buckets.Length;
                        }
                        if (xi >= m_buckets.Length)
                        {
                            xi = xi % m_buckets.Length;
                        }
                        values[k] = newBuckets[xi];
                        k++;
                    }
                    m_buckets[i] = MedianOdd(values);
                }
                else
                {
                    // Without wrap, taps past either end are skipped, so an edge window is shorter
                    // and an even one gives its lower median.
                    List<float> inside = new List<float>();
                    for (int j = -windowSize; j <= windowSize; j++)
                    {
                        int xi = j + i;
                        if (xi >= 0 && xi < m_buckets.Length)
                        {
                            inside.Add(newBuckets[xi]);
                        }
                    }
                    m_buckets[i] = MedianOdd(inside.ToArray());
                }
            }
        }

        public void SmoothHannFilter(int windowSize, bool wrap)
        {
            float[] newBuckets = (float[])m_buckets.Clone();
            for (int i = 0; i < m_buckets.Length; i++)
            {
                float sum = 0;
                float weights = 0;
                if (wrap == true)
                {
                    for (int j = -windowSize; j <= windowSize; j++)
                    {
                        int xi = j + i;
                        if (xi < 0)
                        {
                            xi = xi + m_buckets.Length;
                        }
                        if (xi >= m_buckets.Length)
                        {
                            xi = xi % m_buckets.Length;
                        }
                        float weight = HannWeight(j + windowSize, (windowSize * 2) + 1);
                        sum += newBuckets[xi] * weight;
                        weights += weight;
                        
                    }
                }
                else
                {
                    // Without wrap, out-of-range taps are skipped and dividing by the summed
                    // weights renormalises the rest. At bucket 0 with window 2, the taps weigh 1,
                    // 0.5 and 0.
                    for (int j = -windowSize; j <= windowSize; j++)
                    {
                        int xi = j + i;
                        if (xi >= 0 && xi < m_buckets.Length)
                        {
                            float weight = HannWeight(j + windowSize, (windowSize * 2) + 1);
                            sum += newBuckets[xi] * weight;
                            weights += weight;
                        }
                    }
                }
                m_buckets[i] = (sum / weights);
            }
        }

        public void SmoothBoxFilter(int windowSize, bool wrap)
        {
            float[] newBuckets = (float[])m_buckets.Clone();
            for (int i = 0; i < m_buckets.Length; i++)
            {
                float sum = 0;
                int weights = 0;
                if (wrap == true)
                {
                    for (int j = -windowSize; j <= windowSize; j++)
                    {
                        int xi = j + i;
                        if (xi < 0)
                        {
                            xi = xi + m_buckets.Length;
                        }
                        if (xi >= m_buckets.Length)
                        {
                            xi = xi % m_buckets.Length;
                        }
                        sum += newBuckets[xi];
                        weights++;
                    }
                }
                else
                {
                    for (int j = -windowSize; j <= windowSize; j++)
                    {
                        int xi = j + i;
                        if (xi >= 0 && xi < m_buckets.Length)
                        {
                            sum += newBuckets[xi];
                            weights++;
                        }
                    }
                }
                // Plain mean of the taps used. Window 1 gives (b[i-1]+b[i]+b[i+1])/3, or
                // (b[0]+b[1])/2 at bucket 0 without wrap.
                m_buckets[i] = (sum / weights);
            }
        }

        /// <summary>
        /// The spread of the samples' values about GetMean, each bucket weighted by its count.
        /// </summary>
        public float GetVariance()
        {
            float mean = GetMean();
            float variance = 0;
            for (int i = 0; i < m_buckets.Length; i++)
            {
                float diff = (BucketIndexToValue(i) - mean);
                variance += m_buckets[i] * (diff * diff);
            }
            // With no samples this is 0/0, which gives NaN.
            return variance / m_sampleCount;
        }

        private class Island
        {
            public uint start;
            public uint end;
            public float weight;
        }


        /// <summary>
        /// An island is a run of buckets that opens on a positive bucket and closes at the next
        /// exact 0; end is exclusive, and runs are not joined across the two ends. Only the
        /// heaviest island by summed height survives, the first on a tie. For example,
        /// {0,3,4,0,5,0} has islands of weight 7 and 5, so bucket 4 is cleared.
        /// </summary>
        public void RemoveIslands()
        {
            List<Island> islands = new List<Island>();
            Island currentIsland = null;


            uint i;
            for (i = 0; i < m_buckets.Length; i++)
            {
                if (currentIsland == null)
                {
                    if (m_buckets[i] > 0)
                    {
                        currentIsland = new Island();
                        currentIsland.start = i;
                        currentIsland.weight = 0;
                        islands.Add(currentIsland);
                    }
                }
                else
                {
                    if (m_buckets[i] == 0)
                    {
                        currentIsland.end = i;
                        for (uint j = currentIsland.start; j < currentIsland.end; j++)
                        {
                            currentIsland.weight += m_buckets[j];
                        }
                        currentIsland = null;
                    }
                }
            }
            // A run still open at the end closes at the array length.
            if (currentIsland != null)
            {
                currentIsland.end = (uint)m_buckets.Length;
                for (uint j = currentIsland.start; j < currentIsland.end; j++)
                {
                    currentIsland.weight += m_buckets[j];
                }
                currentIsland = null;
            }

            Island heaviest = null;
            foreach (Island island in islands)
            {
                if (heaviest == null || island.weight > heaviest.weight)
                {
                    heaviest = island;
                }
            }

            foreach (Island island in islands)
            {
                if (island != heaviest)
                {
                    for (uint j = island.start; j < island.end; j++)
                    {
                        m_buckets[j] = 0;
                    }
                }
            }
        }

        public void Normalise()
        {
            float maxVal = GetMaxValue();
            for (int i = 0; i < m_buckets.Length; i++)
            {
                m_buckets[i] = m_buckets[i] / maxVal;
            }
            // The count is divided by the same maximum and truncated, so 1000 samples with a peak
            // of 40 becomes 25. An all-zero channel yields NaN buckets.
            m_sampleCount = (uint)((float)m_sampleCount / maxVal);
        }

        public void ZeroRange(uint low, uint high)
        {
            // low is inclusive and high exclusive, with no bounds check.
            for (uint i = low; i < high; i++)
            {
                m_buckets[i] = 0;
            }
        }

        public void ZeroBelow(float threshold)
        {
            float maxVal = GetMaxValue();
            // threshold is a fraction of the tallest bucket. With 0.025 and a peak of 200, buckets
            // under 5 are cleared, and one at exactly 5 stays.
            threshold = maxVal * threshold;
            for (int i = 0; i < m_buckets.Length; i++)
            {
                if (m_buckets[i] < threshold)
                {
                    m_buckets[i] = 0;
                }
            }
        }

        /// <summary>
        /// Stops at the first nonzero bucket but keeps the index before it. With 10 buckets and the
        /// first nonzero at 3, the index is 2 and the value 0.3. If bucket 0 is nonzero the result
        /// is 0.1; an all-zero channel gives 1.0.
        /// </summary>
        public float GetMin()
        {
            int index = 0;
            for (int i = 0; i < m_buckets.Length; i++)
            {
                if (m_buckets[i] != 0)
                {
                    break;
                }
                index = i;
            }
            return BucketIndexToValue(index);
        }

        /// <summary>
        /// Mirror of GetMin, keeping the index after the last nonzero bucket. A last nonzero at 6
        /// of 10 gives index 7 and value 0.8, so buckets 3..6 span 0.3..0.8. An all-zero channel
        /// gives 0.1.
        /// </summary>
        public float GetMax()
        {
            int index = m_buckets.Length - 1;
            for (int i = m_buckets.Length - 1; i >= 0; i--)
            {
                if (m_buckets[i] != 0)
                {
                    break;
                }
                index = i;
            }
            return BucketIndexToValue(index);
        }

        private float BucketIndexToValue(int index)
        {
            // Maps index i to (i+1)/N, so values run from 1/N to 1 and never reach 0.
            return (index + 1) / (float)m_numBuckets;
        }

        private int ValueToBucketIndex(float value)
        {
            return (int)(value * (m_numBuckets - 1));
        }

        private int FindPeakIndex(float threshold)
        {
            int peakIndex = -1;
            float peakValue = float.MinValue;
            for (int i = 0; i < m_buckets.Length; i++)
            {
                if (m_buckets[i] > peakValue && m_buckets[i] > threshold)
                {
                    peakIndex = i;
                    peakValue = m_buckets[i];
                }
            }
            return (peakIndex);
        }

        private int FindPeakIndex(float threshold, int rangeMin, int rangeMax, out float peakValue)
        {
            int peakIndex = -1;
            float localPeakValue = float.MinValue;
            for (int i = rangeMin; i < rangeMax; i++)
            {
                if (m_buckets[i] > localPeakValue && m_buckets[i] > threshold)
                {
                    peakIndex = i;
                    localPeakValue = m_buckets[i];
                }
            }
            peakValue = localPeakValue;
            return (peakIndex);
        }

        private float GetMaxValue()
        {
            // Starts at 0, so an all-zero or all-negative channel reports 0.
            float maxVal = 0;
            for (int i = 0; i < m_buckets.Length; i++)
            {
                if (m_buckets[i] > maxVal)
                {
                    maxVal = m_buckets[i];
                }
            }

            return maxVal;
        }
    }
}
