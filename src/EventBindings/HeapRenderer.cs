/*
 * Maps heap nodes onto a 24-bit RGB pixel buffer and supplies the function objects that F#
 * collection pipelines over a HeapDump use as filters, projections, counters and folders. A node's
 * start address, and that address plus the size parsed from row field 6, are each turned into a
 * linear bucket index relative to the dump's first node, with any index past the end held at the
 * last pixel. PaintNodeBucket wraps a bucket into a column and row and has WritePixel store the
 * dump's color for the node. Each FSharpFunc subclass wraps one small step, and some capture state
 * through their constructors: a HeapDump, a partition map, a regex pattern, a fold's running
 * totals, or a key selector over row field 3, context id or owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using System.Diagnostics;
using System.Windows.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Operators = Microsoft.FSharp.Core.Operators;
using PrintfModule = Microsoft.FSharp.Core.PrintfModule;

namespace EventBindings {
  using global::HeapAnalyzer;
  using System.Numerics;
  using System.Text.RegularExpressions;

  internal static class HeapRenderer {
    /// <summary>
    /// Each pixel takes three bytes in R, G, B order, and rows start stride bytes apart, so stride
    /// must be at least three times the row width. For example, with stride 300, x=2 and y=1 write
    /// bytes 306, 307 and 308. The array indexer's own bounds check is the only guard on x and y.
    /// </summary>
    internal static void WritePixel(int stride, byte[] bits, int x, int y, Color c) {
      bits[x * 3 + y * stride + 0] = c.R;
      bits[x * 3 + y * stride + 1] = c.G;
      bits[x * 3 + y * stride + 2] = c.B;
    }
    /// <summary>
    /// Works out the bucket from the byte offset past the dump's first node, dividing by bucketSize
    /// truncated to an int. Example: first node at 4096, address 5000 and bucketSize 100.0 give
    /// 904/100 = 9; with numPixels 5 that becomes 4. A bucketSize below 1 truncates to 0 and the
    /// integer division throws DivideByZeroException.
    /// </summary>
    internal static int BucketForAddress(HeapDump @this, int numPixels, double bucketSize, int address) {
      int bucket = (address - @this.firstNode.addressInt) / (int)bucketSize;
      // Offsets that run past the buffer are held at the last pixel rather than rejected, so the
      // tail of the heap piles into one bucket.
      if (bucket < numPixels)
        return bucket;
      else
        return numPixels - 1;
    }
    internal static Tuple<
    int, int> GetNodeBucketRange(HeapDump @this, int numPixels, double bucketSize, HeapNode hn) {
      // Row field 6 is read as the node's size in bytes and added to its start address; text that
      // does not parse as an integer makes ParseInt32 throw. Example: address 5000 with size 300
      // gives 5300, which is bucket 12 for the numbers in BucketForAddress.
      int endAddress = hn.addressInt + LanguagePrimitives.ParseInt32(hn.GetField(hn.row, 6));
      // Item1 is the start bucket and Item2 the end bucket; both go through the same clamp.
      return new Tuple<int, int>(
        HeapRenderer.BucketForAddress(@this, numPixels, bucketSize, hn.addressInt),
        HeapRenderer.BucketForAddress(@this, numPixels, bucketSize, endAddress));
    }
    /// <summary>
    /// The bucket is a linear index laid out row by row: with width 100, bucket 250 lands at column
    /// 50, row 2. The color comes from the dump's getColor for this node.
    /// </summary>
    internal static void PaintNodeBucket(HeapDump @this, int width, int stride, byte[] bits, int bucket, HeapNode hn) {
      Color color = @this.getColor(hn);
      HeapRenderer.WritePixel(stride, bits, bucket % width, bucket / width, color);
      return;
    }

    /// <summary>
    /// Filter that keeps only nodes whose parsed address is positive.
    /// </summary>
    [Serializable]
    internal class NodeHasAddress : FSharpFunc<HeapNode, bool> {
      internal NodeHasAddress() {
      }
      public override bool Invoke(HeapNode hn) {
        return hn.addressInt>0;
      }
    }

    /// <summary>
    /// Builds one HeapNode from a raw text line; LineStartsWithHex is the test that fits this step.
    /// </summary>
    [Serializable]
    internal class LineToHeapNode : FSharpFunc<string, HeapNode> {
      internal LineToHeapNode() {
      }
      public override HeapNode Invoke(string line) {
        return new HeapNode(line);
      }
    }

    /// <summary>
    /// Line filter that keeps text beginning with the literal "0x".
    /// </summary>
    [Serializable]
    internal class LineStartsWithHex : FSharpFunc<string, bool> {
      internal LineStartsWithHex() {
      }
      public override bool Invoke(string line) {
        return line.StartsWith("0x");
      }
    }

    /// <summary>
    /// Pairs a node's context id with its owner, giving the value that ContextIdMatchPredicate and
    /// ContextIdModNameToContextId work on.
    /// </summary>
    [Serializable]
    internal class NodeToContextIdModName : FSharpFunc<HeapNode, ContextIdModName> {
      internal NodeToContextIdModName() {
      }
      public override ContextIdModName Invoke(HeapNode node) {
        return new ContextIdModName(node.ContextId, node.Owner);
      }
    }

    /// <summary>
    /// Keeps nodes whose owner string begins with "fs:"; a null Owner would throw here.
    /// </summary>
    [Serializable]
    internal class NodeOwnerIsFs : FSharpFunc<HeapNode, bool> {
      internal NodeOwnerIsFs() {
      }
      public override bool Invoke(HeapNode node) {
        return node.Owner.StartsWith("fs:");
      }
    }

    [Serializable]
    internal class ContextIdModNameToContextId : FSharpFunc<ContextIdModName, string> {
      internal ContextIdModNameToContextId() {
      }
      public override string Invoke(ContextIdModName node) {
        return node.contextId;
      }
    }

    [Serializable]
    internal class NodeToNodeType : FSharpFunc<HeapNode, HeapNodeType> {
      internal NodeToNodeType() {
      }
      public override HeapNodeType Invoke(HeapNode hn) {
        return hn.nodeType;
      }
    }

    [Serializable]
    internal class NodeToContextId : FSharpFunc<HeapNode, string> {
      internal NodeToContextId() {
      }
      public override string Invoke(HeapNode hn) {
        return hn.ContextId;
      }
    }

    /// <summary>
    /// Turns a (key, count) pair from a CountBy into a PropertyBySize, putting "" in place of a
    /// null key.
    /// </summary>
    [Serializable]
    internal class TupleToPropertyBySize : FSharpFunc<Tuple<string, int>, PropertyBySize> {
      internal TupleToPropertyBySize() {
      }
      public override PropertyBySize Invoke(Tuple<string, int> tupledArg) {
        string contextId = tupledArg.Item1;
        int count = tupledArg.Item2;
        return new PropertyBySize(contextId ?? "", count);
      }
    }

    [Serializable]
    internal class NodeContextIdSelector : FSharpFunc<HeapNode, string> {
      internal NodeContextIdSelector() {
      }
      public override string Invoke(HeapNode hn) {
        return hn.ContextId;
      }
    }

    [Serializable]
    internal class NodeBySizeToSize : FSharpFunc<NodeBySize, double> {
      internal NodeBySizeToSize() {
      }
      public override double Invoke(NodeBySize nbs) {
        return nbs.size;
      }
    }

    /// <summary>
    /// Holds one chosen NodeBySize and passes its size times count into SetPercent on every node
    /// the step is applied to, so all of them share that one product as the argument.
    /// </summary>
    [Serializable]
    internal class FreeNodePercentSetter : FSharpFunc<NodeBySize, Unit> {
      public NodeBySize maxTotalSizedfreeNode;
      internal FreeNodePercentSetter(NodeBySize maxTotalSizedfreeNode) {
        this.maxTotalSizedfreeNode = maxTotalSizedfreeNode;
      }
      public override Unit Invoke(NodeBySize x) {
        x.SetPercent(this.maxTotalSizedfreeNode.size * (double)this.maxTotalSizedfreeNode.count);
        return null;
      }
    }

    /// <summary>
    /// Same step as FreeNodePercentSetter, with the captured node taken from a different set.
    /// </summary>
    [Serializable]
    internal class AllocNodePercentSetter : FSharpFunc<NodeBySize, Unit> {
      public NodeBySize maxTotalSizedAllocNode;
      internal AllocNodePercentSetter(NodeBySize maxTotalSizedAllocNode) {
        this.maxTotalSizedAllocNode = maxTotalSizedAllocNode;
      }
      public override Unit Invoke(NodeBySize x) {
        x.SetPercent(this.maxTotalSizedAllocNode.size * (double)this.maxTotalSizedAllocNode.count);
        return null;
      }
    }

    /// <summary>
    /// Formats the value with the invariant culture, so 1234.5 becomes "1234.5" on any locale; a
    /// null name becomes "".
    /// </summary>
    [Serializable]
    internal class TupleToGeneralStatsNode : FSharpFunc<Tuple<string, double>, GeneralStatsNode> {
      internal TupleToGeneralStatsNode() {
      }
      public override GeneralStatsNode Invoke(Tuple<string, double> tupledArg) {
        string name = tupledArg.Item1;
        double value = tupledArg.Item2;
        return new GeneralStatsNode(name ?? "", value.ToString(System.Globalization.CultureInfo.InvariantCulture));
      }
    }

    /// <summary>
    /// Fills in one PropertyBySize from the captured dump, which has to hold its nodes and
    /// totalActualSize before this runs.
    /// </summary>
    [Serializable]
    internal class PropertyBySizeFiller : FSharpFunc<PropertyBySize, Unit> {
      [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public HeapDump @this;
      internal PropertyBySizeFiller(HeapDump @this) {
        this.@this = @this;
      }
      public override Unit Invoke(PropertyBySize prop) {
        // Total bytes for the property come from the nodes whose property equals prop.property;
        // modname is looked up separately by the same value treated as a context id.
        prop.totalSize = this.@this.findSizeToPropTable(this.@this.nodesOfProperty(prop.property));
        // Percent is rounded up: 150 of 1000 bytes gives 15, and 151 gives 15.1, which becomes 16.
        prop.percent = Math.Ceiling((double)prop.totalSize * 100 / this.@this.totalActualSize);
        prop.modname = this.@this.getModNameForContextId(prop.property);
        return null;
      }
    }

    /// <summary>
    /// Picks the aggregate whose value is exactly the string "0x1001000", using an ordinal
    /// comparison.
    /// </summary>
    [Serializable]
    internal class IsUiPropertyStat : FSharpFunc<AggregateStatsOnProperty, bool> {
      internal IsUiPropertyStat() {
      }
      public override bool Invoke(AggregateStatsOnProperty gsn) {
        return string.Equals(gsn.propVal, "0x1001000");
      }
    }

    /// <summary>
    /// A node counts only when both hold: context id is "0x1001000" and task name is "UI"; the
    /// conditional is written as a short-circuit AND.
    /// </summary>
    [Serializable]
    internal class IsUiTaskNode : FSharpFunc<HeapNode, bool> {
      internal IsUiTaskNode() {
      }
      public override bool Invoke(HeapNode hn) {
        return string.Equals(hn.ContextId, "0x1001000")?string.Equals(hn.TaskName, "UI"):false;
      }
    }

    [Serializable]
    internal class AggregatePropValSelector : FSharpFunc<AggregateStatsOnProperty, string> {
      internal AggregatePropValSelector() {
      }
      public override string Invoke(AggregateStatsOnProperty agg) {
        return agg.propVal;
      }
    }

    /// <summary>
    /// Picks out the aggregate row for the "Untagged" value.
    /// </summary>
    [Serializable]
    internal class IsUntaggedAggregate : FSharpFunc<AggregateStatsOnProperty, bool> {
      internal IsUntaggedAggregate() {
      }
      public override bool Invoke(AggregateStatsOnProperty gsn) {
        return string.Equals(gsn.propVal, "Untagged");
      }
    }

    /// <summary>
    /// Matches nodes whose owner is "Untagged" and whose context id is "NA"; both must hold.
    /// </summary>
    [Serializable]
    internal class IsUntaggedOwnerNode : FSharpFunc<HeapNode, bool> {
      internal IsUntaggedOwnerNode() {
      }
      public override bool Invoke(HeapNode hn) {
        return string.Equals(hn.Owner, "Untagged")?string.Equals(hn.ContextId, "NA"):false;
      }
    }

    [Serializable]
    internal class AggregatePropValProjection : FSharpFunc<AggregateStatsOnProperty, string> {
      internal AggregatePropValProjection() {
      }
      public override string Invoke(AggregateStatsOnProperty agg) {
        return agg.propVal;
      }
    }

    /// <summary>
    /// Treats text as a regular expression, not a literal, and matches it without regard to case
    /// against item.ToString(). A null item throws, and so does a pattern that is not valid regex
    /// syntax.
    /// </summary>
    [Serializable]
    internal class RegexMatchPredicate : FSharpFunc<object, bool> {
      public string text;
      internal RegexMatchPredicate(string text) {
        this.text = text;
      }
      public override bool Invoke(object item) {
        var tMatch = Regex.Matches(item.ToString(), this.text, RegexOptions.IgnoreCase);
        return (tMatch.Count > 0);
      }
    }

    /// <summary>
    /// Builds a NodeBySize from the two ints of a pair, in the order the constructor takes them.
    /// </summary>
    [Serializable]
    internal class TupleToNodeBySize : FSharpFunc<Tuple<int, int>, NodeBySize> {
      internal TupleToNodeBySize() {
      }
      public override NodeBySize Invoke(Tuple<int, int> tupledArg) {
        return new NodeBySize(tupledArg.Item1, tupledArg.Item2);
      }
    }

    /// <summary>
    /// Yields a node's size as the int parsed from row field 6, the same field GetNodeBucketRange
    /// adds to the address.
    /// </summary>
    [Serializable]
    internal class NodeSizeParser : FSharpFunc<HeapNode, int> {
      internal NodeSizeParser() {
      }
      public override int Invoke(HeapNode hn) {
        return LanguagePrimitives.ParseInt32((hn.GetField(hn.row, 6)));
      }
    }

    /// <summary>
    /// One fold step carrying running totals: it adds the entry's count to the node total and size
    /// times count to the byte total. Example: state (10, 500) with an entry of size 32 and count 4
    /// gives (14, 628).
    /// </summary>
    [Serializable]
    internal class NodeBySizeAccumulator : FSharpFunc<NodeBySize, Tuple<double, double>> {
      public double numNodes;
      public double size;
      internal NodeBySizeAccumulator(double numNodes, double size) {
        this.numNodes = numNodes;
        this.size = size;
      }
      public override Tuple<double, double> Invoke(NodeBySize nbs) {
        return new Tuple<double, double>(this.numNodes + (double)nbs.count, this.size + nbs.size * (double)nbs.count);
      }
    }

    /// <summary>
    /// Curried form of the fold folder: given the current (nodes, bytes) state, it returns the step
    /// that takes the next NodeBySize and gives the new state.
    /// </summary>
    [Serializable]
    internal class TupleToAccumulatorFactory : FSharpFunc<Tuple<double, double>, FSharpFunc<NodeBySize, Tuple<double, double>>> {
      internal TupleToAccumulatorFactory() {
      }
      public override FSharpFunc<NodeBySize, Tuple<double, double>> Invoke(Tuple<double, double> tupledArg) {
        double numNodes = tupledArg.Item1;
        double size = tupledArg.Item2;
        return new HeapRenderer.NodeBySizeAccumulator(numNodes, size);
      }
    }

    /// <summary>
    /// Keeps ContextIdModName entries whose context id equals the captured one, compared ordinally.
    /// </summary>
    [Serializable]
    internal class ContextIdMatchPredicate : FSharpFunc<ContextIdModName, bool> {
      public string contextId;
      internal ContextIdMatchPredicate(string contextId) {
        this.contextId = contextId;
      }
      public override bool Invoke(ContextIdModName node) {
        return string.Equals(node.contextId, this.contextId);
      }
    }

    /// <summary>
    /// Turns a (value, count) pair into an AggregateStatsOnProperty, putting "" in place of a null
    /// value.
    /// </summary>
    [Serializable]
    internal class TupleToAggregateStats : FSharpFunc<Tuple<string, int>, AggregateStatsOnProperty> {
      internal TupleToAggregateStats() {
      }
      public override AggregateStatsOnProperty Invoke(Tuple<string, int> tupledArg) {
        string propVal = tupledArg.Item1;
        int count = tupledArg.Item2;
        return new AggregateStatsOnProperty(propVal ?? "", count);
      }
    }

    /// <summary>
    /// Takes row field 3 as the node's tag, the key used to count by tag.
    /// </summary>
    [Serializable]
    internal class NodeTagSelector : FSharpFunc<HeapNode, string> {
      internal NodeTagSelector() {
      }
      public override string Invoke(HeapNode hn) {
        return hn.GetField(hn.row, 3);
      }
    }

    /// <summary>
    /// Counts nodes per key from the captured selector and returns (key, count) pairs, one per
    /// distinct key, in the order each key first appears. SeqModule.CountBy is lazy, so counting
    /// happens when the result is enumerated.
    /// </summary>
    [Serializable]
    internal class NodeCountByTag : FSharpFunc<HeapNode[], IEnumerable<Tuple<string, int>>> {
      [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<HeapNode, string> projection;
      internal NodeCountByTag(FSharpFunc<HeapNode, string> projection) {
        this.projection = projection;
      }
      public override IEnumerable<Tuple<string, int>> Invoke(HeapNode[] source) {
        return SeqModule.CountBy<HeapNode, string>(this.projection, (IEnumerable<HeapNode>)source);
      }
    }

    [Serializable]
    internal class NodeContextIdKey : FSharpFunc<HeapNode, string> {
      internal NodeContextIdKey() {
      }
      public override string Invoke(HeapNode hn) {
        return hn.ContextId;
      }
    }

    /// <summary>
    /// Same counting as NodeCountByTag, with a context-id selector in mind.
    /// </summary>
    [Serializable]
    internal class NodeCountByContextId : FSharpFunc<HeapNode[], IEnumerable<Tuple<string, int>>> {
      [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<HeapNode, string> projection;
      internal NodeCountByContextId(FSharpFunc<HeapNode, string> projection) {
        this.projection = projection;
      }
      public override IEnumerable<Tuple<string, int>> Invoke(HeapNode[] source) {
        return SeqModule.CountBy<HeapNode, string>(this.projection, (IEnumerable<HeapNode>)source);
      }
    }

    [Serializable]
    internal class NodeToOwner : FSharpFunc<HeapNode, string> {
      internal NodeToOwner() {
      }
      public override string Invoke(HeapNode hn) {
        return hn.Owner;
      }
    }

    /// <summary>
    /// Same counting as NodeCountByTag, with an owner selector in mind.
    /// </summary>
    [Serializable]
    internal class NodeCountByOwner : FSharpFunc<HeapNode[], IEnumerable<Tuple<string, int>>> {
      [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<HeapNode, string> projection;
      internal NodeCountByOwner(FSharpFunc<HeapNode, string> projection) {
        this.projection = projection;
      }
      public override IEnumerable<Tuple<string, int>> Invoke(HeapNode[] source) {
        return SeqModule.CountBy<HeapNode, string>(this.projection, (IEnumerable<HeapNode>)source);
      }
    }

    /// <summary>
    /// Row field 3 again, here as the key for grouping rather than counting.
    /// </summary>
    [Serializable]
    internal class NodeTagGroupKey : FSharpFunc<HeapNode, string> {
      internal NodeTagGroupKey() {
      }
      public override string Invoke(HeapNode hn) {
        return hn.GetField(hn.row, 3);
      }
    }

    /// <summary>
    /// Groups nodes by the captured selector into (key, nodes) pairs; as with the counters, the
    /// work runs only when the result is enumerated.
    /// </summary>
    [Serializable]
    internal class NodeGroupByTag : FSharpFunc<HeapNode[], IEnumerable<Tuple<string, IEnumerable<HeapNode>>>> {
      [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<HeapNode, string> projection;
      internal NodeGroupByTag(FSharpFunc<HeapNode, string> projection) {
        this.projection = projection;
      }
      public override IEnumerable<Tuple<string, IEnumerable<HeapNode>>> Invoke(HeapNode[] source) {
        return SeqModule.GroupBy<HeapNode, string>(this.projection, (IEnumerable<HeapNode>)source);
      }
    }

    [Serializable]
    internal class NodeContextIdGroupKey : FSharpFunc<HeapNode, string> {
      internal NodeContextIdGroupKey() {
      }
      public override string Invoke(HeapNode hn) {
        return hn.ContextId;
      }
    }

    /// <summary>
    /// Same grouping as NodeGroupByTag, with a context-id selector in mind.
    /// </summary>
    [Serializable]
    internal class NodeGroupByContextId : FSharpFunc<HeapNode[], IEnumerable<Tuple<string, IEnumerable<HeapNode>>>> {
      [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<HeapNode, string> projection;
      internal NodeGroupByContextId(FSharpFunc<HeapNode, string> projection) {
        this.projection = projection;
      }
      public override IEnumerable<Tuple<string, IEnumerable<HeapNode>>> Invoke(HeapNode[] source) {
        return SeqModule.GroupBy<HeapNode, string>(this.projection, (IEnumerable<HeapNode>)source);
      }
    }

    [Serializable]
    internal class NodeOwnerGroupKey : FSharpFunc<HeapNode, string> {
      internal NodeOwnerGroupKey() {
      }
      public override string Invoke(HeapNode hn) {
        return hn.Owner;
      }
    }

    /// <summary>
    /// Same grouping as NodeGroupByTag, with an owner selector in mind.
    /// </summary>
    [Serializable]
    internal class NodeGroupByOwner : FSharpFunc<HeapNode[], IEnumerable<Tuple<string, IEnumerable<HeapNode>>>> {
      [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<HeapNode, string> projection;
      internal NodeGroupByOwner(FSharpFunc<HeapNode, string> projection) {
        this.projection = projection;
      }
      public override IEnumerable<Tuple<string, IEnumerable<HeapNode>>> Invoke(HeapNode[] source) {
        return SeqModule.GroupBy<HeapNode, string>(this.projection, (IEnumerable<HeapNode>)source);
      }
    }

    /// <summary>
    /// Sets an aggregate's total size from the captured partition map, whose keys must be the same
    /// property values found in propVal. The dump's getNodesFromPartitionByProperty does the
    /// lookup, and findSizeToPropTable turns those nodes into bytes.
    /// </summary>
    [Serializable]
    internal class AggregateTotalSizeSetter : FSharpFunc<AggregateStatsOnProperty, Unit> {
      [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public HeapDump @this;
      public FSharpMap<string, IEnumerable<HeapNode>> partition;
      internal AggregateTotalSizeSetter(HeapDump @this, FSharpMap<string, IEnumerable<HeapNode>> partition) {
        this.@this = @this;
        this.partition = partition;
      }
      public override Unit Invoke(AggregateStatsOnProperty agg) {
        agg.totalSize = this.@this.findSizeToPropTable(this.@this.getNodesFromPartitionByProperty(this.partition, agg.propVal));
        return null;
      }
    }

    /// <summary>
    /// Key selector on propVal, for sorting or grouping aggregates by their property value.
    /// </summary>
    [Serializable]
    internal class AggregatePropValKey : FSharpFunc<AggregateStatsOnProperty, string> {
      internal AggregatePropValKey() {
      }
      public override string Invoke(AggregateStatsOnProperty agg) {
        return agg.propVal;
      }
    }
  }
}
