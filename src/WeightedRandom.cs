/*
 * Picks items with probability proportional to their weight. It draws a number up to the total
 * weight and walks the list, subtracting each weight until the draw fits. For example, with
 * weights 1 and 3 a draw of 2.5 passes the first item and, at 1.5, lands on the second.
 */
using UnityEngine;
using System.Collections.Generic;
using LanbeTia.Unity.Mmaf;

public class WeightedRandom<T> 
{
    internal class WeightedRandomItem
    {
        public WeightedRandomItem(T item, double weight)
        {
            Item = item;
            Weight = weight;
        }

        public T Item { get; private set; }

        public double Weight { get; private set; }
    }

    private List<WeightedRandomItem> m_Items;
    private double m_TotalWeight;

    public WeightedRandom()
    {
        m_Items = new List<WeightedRandomItem>();

        m_TotalWeight = 0;
    }

    public int Count { get { return m_Items.Count; } }

    public void Add(T item, double weight)
    {
        m_Items.Add(new WeightedRandomItem(item, weight));
        // The total must match the sum of all weights, because GetNext draws its number against
        // it.
        m_TotalWeight += weight;
    }

    public T GetNext()
    {
        var itemWeightIndex = Utilities.GetRandom(0d, m_TotalWeight);

        foreach (var weightedRandomItem in m_Items)
        {
            if(itemWeightIndex <= weightedRandomItem.Weight)
                return weightedRandomItem.Item;

            itemWeightIndex -= weightedRandomItem.Weight;
        }

        // Reached when the list is empty, or if the draw somehow exceeds the summed weights.
        return default(T);
    }
}
