/*
 * Keeps values with a double priority in a list laid out as an implicit binary heap, where entry
 * i's children sit at 2i+1 and 2i+2 and the root sits at index 0. Add appends and then calls swim
 * on the new last slot, while Pop and ReplaceRoot overwrite the root and call sink from index 0,
 * so every method shares the list's heap order. SmallestNImperative wraps one queue with a size
 * function and a capacity: it fills the queue until full, then only replaces the root with values
 * whose size is below the entry cutoff.
 */
using System;
using System.Collections.Generic;
using static PointsLib.Utility.ReflectionUtils;

namespace PointsLib.DataStructures
{
  [Serializable]
  public partial class PriorityQ<a>
  {
    /// <summary>
    /// The backing list; index 0 is the root that Peek, TopPriority, Pop and ReplaceRoot act on.
    /// </summary>
    internal List<Tuple<a, double>> inVector;

    internal PriorityQ(List<Tuple<a, double>> v) { inVector = v; }

    internal int count() => inVector.Count;

    internal Tuple<a, double> valueAndPriority(int index)
    {
      // An out-of-range index goes to raiseReflectiveArgumentException, with the index quoted
      // under its own name.
      if (index < 0 || index >= count())
      {
        var indexExpr = Microsoft.FSharp.Quotations.FSharpExpr.ValueWithName<int>(index, "index");
        return raiseReflectiveArgumentException<Tuple<a, double>>(indexExpr, "Index out of range");
      }
      return inVector[index];
    }

    internal a value(int index)
    {
      if (index < 0 || index >= count())
      {
        var indexExpr = Microsoft.FSharp.Quotations.FSharpExpr.ValueWithName<int>(index, "index");
        return raiseReflectiveArgumentException<a>(indexExpr, "Index out of range");
      }
      return valueAndPriority(index).Item1;
    }

    internal double priority(int index)
    {
      if (index < 0 || index >= count())
      {
        var indexExpr = Microsoft.FSharp.Quotations.FSharpExpr.ValueWithName<int>(index, "index");
        return raiseReflectiveArgumentException<double>(indexExpr, "Index out of range");
      }
      return valueAndPriority(index).Item2;
    }

    public int Count() => count();

    /// <summary>
    /// On an empty queue this returns null, which F# reads as None, and does not throw.
    /// </summary>
    public Microsoft.FSharp.Core.FSharpOption<a> Peek() =>
      (count() == 0) ? null : Microsoft.FSharp.Core.FSharpOption<a>.Some(value(0));

    public Microsoft.FSharp.Core.FSharpOption<double> TopPriority() =>
      (count() == 0) ? null : Microsoft.FSharp.Core.FSharpOption<double>.Some(priority(0));

    public void Add(Tuple<a, double> newVAndP)
    {
      inVector.Add(newVAndP);
      // The appended entry sits at index count()-1, and swim starts there to restore heap order
      // toward the root.
      swim(count() - 1);
    }

    void pop()
    {
      switch (inVector.Count)
      {
        // Unlike Peek, popping an empty queue throws.
        case 0:
          throw new Exception("cannot pop from empty priority queue");
        case 1:
          inVector.RemoveAt(0);
          break;
        default:
          // The last entry is copied into the root and the tail is then removed, so the list
          // shrinks only at its end and sink(0) restores order from the top.
          inVector[0] = inVector[count() - 1];
          inVector.RemoveAt(count() - 1);
          sink(0);
          break;
      }
    }

    public void Pop() { pop(); }

    public void ReplaceRoot(Tuple<a, double> newVAndP)
    {
      inVector[0] = newVAndP;
      sink(0);
    }

    public IEnumerable<a> Drain()
    {
      var q = this;
      return Builders.PriorityQueueConversions.DrainToList<a>(q, Microsoft.FSharp.Collections.FSharpList<a>.Empty);
    }

    public static PriorityQ<a> Empty { get => new PriorityQ<a>(new List<Tuple<a, double>>(10)); }

    /// <summary>
    /// Example: index 1 has children 3 and 4, and integer division gives parentIndex(3) = (3-1)/2 =
    /// 1 and parentIndex(4) = (4-1)/2 = 1.
    /// </summary>
    internal int leftChildIndex(int index) => 2 * index + 1;

    internal int rightChildIndex(int index) => 2 * index + 2;

    internal bool hasLeftChild(int index) => leftChildIndex(index) < count();

    internal bool hasRightChild(int index) => rightChildIndex(index) < count();

    internal int parentIndex(int index) => (index - 1) / 2;

    internal void SwapEntries(int firstIndex, int secondIndex)
    {
      if (firstIndex < 0 || firstIndex >= count())
      { var firstIndexExpr = Microsoft.FSharp.Quotations.FSharpExpr.ValueWithName<int>(firstIndex, "firstIndex");
        raiseReflectiveArgumentException<Microsoft.FSharp.Core.Unit>(firstIndexExpr, "firstIndex out of range in swap");
      }
      if (secondIndex < 0 || secondIndex >= count())
      { var secondIndexExpr = Microsoft.FSharp.Quotations.FSharpExpr.ValueWithName<int>(secondIndex, "secondIndex");
        raiseReflectiveArgumentException<Microsoft.FSharp.Core.Unit>(secondIndexExpr, "secondIndex out of range in swap");
      }
      // Both indices were range-checked above, so the swap goes through a temporary.
      var inter = inVector[firstIndex];
      inVector[firstIndex] = inVector[secondIndex];
      inVector[secondIndex] = inter;
    }
  }

  [Serializable]
  public partial class SmallestNImperative<a>
  {
    /// Assign smaller values a greater priority for inclusion in the heap.
    internal Microsoft.FSharp.Core.FSharpFunc<a, double> sizeFunc;
    internal PriorityQ<a> queue;
    /// <summary>
    /// Upper bound on stored entries; once count reaches it, a new value can only enter by
    /// replacing the root.
    /// </summary>
    internal int Capacity;

    public void AddConditional(a inValue)
    {
      var box = this;

      double inSize = sizeFunc.Invoke(inValue);
      // Example: with Capacity 3 and three entries, a value whose size is below the cutoff
      // overwrites index 0 and is sunk, and a value at or above the cutoff is dropped.
      bool queueFull = queue.count() >= Capacity;
      bool sizeSmallerThanCutoff = inSize < box.EntryCutoff();
      if (queueFull && sizeSmallerThanCutoff) {
        var newVAndP = new Tuple<a, double>(inValue, inSize);
        var queue_ = queue;
        // These are the same steps as ReplaceRoot, done directly on the queue's list.
        queue_.inVector[0] = newVAndP;
        queue_.sink(0);
        return;
      } else if (!queueFull) {
        queue.Add(new Tuple<a, double>(inValue, inSize));
        return;
      } else return;
    }

    public static IEnumerable<a> Drained(SmallestNImperative<a> box) { return box.queue.Drain(); }
  }
}
