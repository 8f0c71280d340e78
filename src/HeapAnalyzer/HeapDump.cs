/*
 * Loads a heap dump CSV into a HeapDump and, all within the constructor, splits its nodes into
 * free and allocated, builds per-size tables, byte totals, per-context-id usage and a general
 * statistics table. Drawing the bitmap waits until HeapDumpImage is first read. The tag,
 * context-id and owner aggregate tables are filled only by CompareDumpsTables, so their properties
 * return null until it runs. Node lookups go through the partitions and propPartition maps, and a
 * missing key yields an empty sequence. Alongside are a base class that binds fields to a loaded
 * XAML view, a list entry that validates its numeric text, a six-value table row, and a four-case
 * statistics kind with tag-based equality, order and hashing.
 */
using System;

namespace HeapAnalyzer {

[Serializable]
public partial class HeapDump  {
  /// <summary>
  /// Every parsed node, in file order. The constructor reads the first and last element, so a dump
  /// with no node rows throws there.
  /// </summary>
  internal HeapNode[] heapNodes;

  /// <summary>
  /// One ContextIdModName per context id; getModNameForContextId returns the first match.
  /// </summary>
  internal ContextIdModName[] contextIdMapDistinct;

  /// <summary>
  /// Its addressInt is the base from which rawSize is measured.
  /// </summary>
  internal HeapNode firstNode;

  /// <summary>
  /// Bytes from the first node's address to the end of the last node, gaps included; set only in
  /// the constructor.
  /// </summary>
  internal int rawSize;

  /// <summary>
  /// Nodes grouped by node type. Read through nodesOfType, which turns an absent type into an empty
  /// sequence.
  /// </summary>
  internal Microsoft.FSharp.Collections.FSharpMap<HeapNodeType, System.Collections.Generic.IEnumerable
  <HeapNode>> partitions;

  /// <summary>
  /// Allocated nodes only, grouped by the NodeContextIdSelector key; read through nodesOfProperty.
  /// </summary>
  internal Microsoft.FSharp.Collections.FSharpMap<string, System.Collections.Generic.IEnumerable
  <HeapNode>> propPartition;

  /// <summary>
  /// One row per context id of an allocated node, holding that id's node count;
  /// PropertyBySizeFiller completes each row.
  /// </summary>
  internal HeapAnalyzer.PropertyBySize[] propTable;

  /// <summary>
  /// One row per distinct free-node size with its count, sorted by size ascending.
  /// </summary>
  internal HeapAnalyzer.NodeBySize[] freeNodesTable;

  /// <summary>
  /// Same shape as freeNodesTable, built from allocated nodes.
  /// </summary>
  internal HeapAnalyzer.NodeBySize[] allocatedNodesTable;

  /// <summary>
  /// Up to ten distinct free sizes, largest first, so entry 0 is the largest free node.
  /// </summary>
  internal double[] topTenFreeNodeSizes;

  internal double totalFree;

  internal double numFreeNodes;

  /// <summary>
  /// Allocated bytes; totalActualSize below is this plus totalFree.
  /// </summary>
  internal double totalSystem;

  internal double totalActualSize;

  internal HeapAnalyzer.GeneralStatsNode[] generalStatsTable;

  /// <summary>
  /// Drawn once on the first read of HeapDumpImage, then reused.
  /// </summary>
  internal System.Windows.Media.Imaging.BitmapSource heapDumpImage;

  /// <summary>
  /// This and the next two tables stay null until CompareDumpsTables runs.
  /// </summary>
  internal HeapAnalyzer.AggregateStatsOnProperty[] tagAggStatsTable;

  internal HeapAnalyzer.AggregateStatsOnProperty[] contextIdAggStatsTable;

  internal HeapAnalyzer.AggregateStatsOnProperty[] ownerAggStatsTable;

  /// <summary>
  /// Set by MakeBitMap. getColor turns any failed lookup, including one made before this is set,
  /// into gray.
  /// </summary>
  internal Microsoft.FSharp.Collections.FSharpMap<HeapNodeType, System.Windows.Media.Color>
  colorMap;

  /// <summary>
  /// Reads the dump CSV at path: every row that starts with "0x" and has an address is a node.
  /// </summary>
  public HeapDump(string path) {
    // File.ReadLines streams the file lazily, and ToArray drives the whole filter, map and filter
    // chain, so the file is read in full here.
    heapNodes = Microsoft.FSharp.Collections.SeqModule.ToArray<HeapNode>(
      Microsoft.FSharp.Collections.SeqModule.Filter<HeapNode>(new EventBindings.HeapRenderer.NodeHasAddress(),
        Microsoft.FSharp.Collections.SeqModule.Map<string, HeapNode>(new EventBindings.HeapRenderer.LineToHeapNode(),
          Microsoft.FSharp.Collections.SeqModule.Filter<string>(new EventBindings.HeapRenderer.LineStartsWithHex(),
            System.IO.File.ReadLines(path)))));
    firstNode = heapNodes[0];
    HeapNode lastNode = heapNodes[heapNodes.Length - 1];
    // Last address plus the last node's size field minus the first address. For example, first
    // 4096 and last 7936 with size 256 give 7936 + 256 − 4096 = 4096.
    rawSize = lastNode.addressInt + Microsoft.FSharp.Core.LanguagePrimitives.ParseInt32(lastNode.GetField(lastNode.row, 6)) - firstNode.addressInt;
    // GroupBy yields one group per node type, so the map keys are unique.
    partitions = Microsoft.FSharp.Collections.MapModule.OfSeq<HeapNodeType, System.Collections.Generic.IEnumerable<HeapNode>>(
      Microsoft.FSharp.Collections.SeqModule.GroupBy<HeapNode, HeapNodeType>(new EventBindings.HeapRenderer.NodeToNodeType(), heapNodes));
    // The same sequence feeds propPartition, allocatedNodesTable and propTable.
    System.Collections.Generic.IEnumerable<HeapNode> allocatedNodes = nodesOfType(HeapNodeType.Allocated);
    propPartition = Microsoft.FSharp.Collections.MapModule.OfSeq<string, System.Collections.Generic.IEnumerable<HeapNode>>(
      Microsoft.FSharp.Collections.SeqModule.GroupBy<HeapNode, string>(new EventBindings.HeapRenderer.NodeContextIdSelector(), allocatedNodes));
    // Module names come from owners that are module files ("fs:..."), the first one per context id.
    contextIdMapDistinct = Microsoft.FSharp.Collections.SeqModule.ToArray<ContextIdModName>(
      Microsoft.FSharp.Collections.SeqModule.DistinctBy<ContextIdModName, string>(new EventBindings.HeapRenderer.ContextIdModNameToContextId(),
        Microsoft.FSharp.Collections.SeqModule.Map<HeapNode, ContextIdModName>(new EventBindings.HeapRenderer.NodeToContextIdModName(),
          Microsoft.FSharp.Collections.SeqModule.Filter<HeapNode>(new EventBindings.HeapRenderer.NodeOwnerIsFs(), heapNodes))));

    // makeNodeSizeTable counts nodes per distinct size; SortBy orders the rows by ascending size.
    freeNodesTable = Microsoft.FSharp.Collections.ArrayModule.SortBy<NodeBySize, double>(new EventBindings.HeapRenderer.NodeBySizeToSize(),
      makeNodeSizeTable(nodesOfType(HeapNodeType.Free)));
    allocatedNodesTable = Microsoft.FSharp.Collections.ArrayModule.SortBy<NodeBySize, double>(new EventBindings.HeapRenderer.NodeBySizeToSize(),
      makeNodeSizeTable(allocatedNodes));
    // The bytes a row accounts for: size 64 with count 10 gives 640.
    Microsoft.FSharp.Core.FSharpFunc<NodeBySize, double> totalOfSize =
      Microsoft.FSharp.Core.FSharpFunc<NodeBySize, double>.FromConverter(x => x.size * (double)x.count);
    // MaxBy throws on an empty array, hence the guard. FreeNodePercentSetter receives the row with
    // the largest size × count and then runs over every row.
    if (freeNodesTable.Length > 0)
      Microsoft.FSharp.Collections.ArrayModule.Iterate<NodeBySize>(new EventBindings.HeapRenderer.FreeNodePercentSetter(
        Microsoft.FSharp.Collections.ArrayModule.MaxBy<NodeBySize, double>(totalOfSize, freeNodesTable)), freeNodesTable);
    if (allocatedNodesTable.Length > 0)
      Microsoft.FSharp.Collections.ArrayModule.Iterate<NodeBySize>(new EventBindings.HeapRenderer.AllocNodePercentSetter(
        Microsoft.FSharp.Collections.ArrayModule.MaxBy<NodeBySize, double>(totalOfSize, allocatedNodesTable)), allocatedNodesTable);
    // Reversing the ascending table gives descending sizes. Truncate keeps at most ten and keeps
    // fewer when the table is shorter.
    topTenFreeNodeSizes = Microsoft.FSharp.Collections.ArrayModule.Truncate<double>(10, Microsoft.FSharp.Collections.ArrayModule.Reverse<double>(
      Microsoft.FSharp.Collections.ArrayModule.Map<NodeBySize, double>(new EventBindings.HeapRenderer.NodeBySizeToSize(), freeNodesTable)));

    // Item1 is read as the node count and Item2 as bytes; an empty table gives (0, 0).
    Tuple<double, double> free = countAndSize(freeNodesTable);
    numFreeNodes = free.Item1;
    totalFree = free.Item2;
    totalSystem = countAndSize(allocatedNodesTable).Item2;
    totalActualSize = totalFree + totalSystem;

    // CountBy counts allocated nodes per context id, and each (id, count) pair becomes a
    // PropertyBySize.
    propTable = Microsoft.FSharp.Collections.SeqModule.ToArray<PropertyBySize>(
      Microsoft.FSharp.Collections.SeqModule.Map<Tuple<string, int>, PropertyBySize>(new EventBindings.HeapRenderer.TupleToPropertyBySize(),
        Microsoft.FSharp.Collections.SeqModule.CountBy<HeapNode, string>(new EventBindings.HeapRenderer.NodeToContextId(), allocatedNodes)));
    // The filler is handed this dump while it is partly built. Every field above is set by then;
    // the aggregate tables, colorMap and the image are not.
    Microsoft.FSharp.Collections.ArrayModule.Iterate<PropertyBySize>(new EventBindings.HeapRenderer.PropertyBySizeFiller(this), propTable);

    // Six label and value rows. With no free nodes the largest free node is reported as 0.
    generalStatsTable = Microsoft.FSharp.Collections.ArrayModule.Map<Tuple<string, double>, GeneralStatsNode>(
      new EventBindings.HeapRenderer.TupleToGeneralStatsNode(), new Tuple<string, double>[] {
        new Tuple<string, double>("Heap Size (bytes)", totalActualSize),
        new Tuple<string, double>("Heap Nodes", heapNodes.Length),
        new Tuple<string, double>("Free Nodes", numFreeNodes),
        new Tuple<string, double>("Free Size (bytes)", totalFree),
        new Tuple<string, double>("Allocated Size (bytes)", totalSystem),
        new Tuple<string, double>("Largest Free Node (bytes)", topTenFreeNodeSizes.Length > 0 ? topTenFreeNodeSizes[0] : 0) });
  }

  /// <summary>
  /// The bytes of the nodes given, from each node's size field.
  /// </summary>
  internal int findSizeToPropTable(System.Collections.Generic.IEnumerable<HeapNode> nodes) {
    // Enumerable.Sum over int is checked, so a total past Int32.MaxValue throws OverflowException;
    // an empty sequence gives 0.
    return System.Linq.Enumerable.Sum(nodes, new EventBindings.HeapRenderer.NodeSizeParser().Invoke);
  }

  /// <summary>
  /// Lays the heap out over width × height pixels. Each pixel stands for binSize bytes, and the
  /// nodes are painted in order as runs of consecutive buckets.
  /// </summary>
  internal System.Windows.Media.Imaging.BitmapSource
     MakeBitMap(int width, int height) {
    // Only these two node types get their own color; getColor gives gray for any other type.
    colorMap = Microsoft.FSharp.Collections.MapModule.OfArray(new[] {
      new Tuple<HeapNodeType, System.Windows.Media.Color>(HeapNodeType.Free, System.Windows.Media.Colors.LimeGreen),
      new Tuple<HeapNodeType, System.Windows.Media.Color>(HeapNodeType.Allocated, System.Windows.Media.Colors.Red) });
    int size = width * height;
    // For example, 600 × 600 is 360000 pixels, and 720000 bytes gives a binSize of 2.0 bytes per
    // pixel.
    double binSize = (totalActualSize / size);
    // Rgb24 uses 3 bytes per pixel, so a width of 600 gives 1800 + 0 = 1800 bytes per row.
    int stride = ((width * 3) + ((width * 3) % 4));
    // The buffer starts at zero, so any bucket no node paints stays black.
    byte[] data = Microsoft.FSharp.Collections.ArrayModule.Create<byte>(height * stride, 0);
    int imageTopPos = 0;
    // imageTopPos carries the first bucket not yet painted from one node to the next.
    foreach (HeapNode hn in heapNodes) {
      Tuple<int, int> bounds = EventBindings.HeapRenderer.GetNodeBucketRange(this, size, binSize, hn);
      int bottomPos = bounds.Item2;
      // Paints every bucket from imageTopPos through this node's end bucket. When that end lies
      // before imageTopPos, the loop does not run and the node paints nothing.
      for (int pos = imageTopPos; pos <= bottomPos; pos++)
        EventBindings.HeapRenderer.PaintNodeBucket(
          this,
          width,
          stride,
          data,
          pos,
          hn);

      imageTopPos = bottomPos + 1;
    }

    // 300 dpi in both directions; Rgb24 needs no palette, hence null.
    return
      System.Windows.Media.Imaging.BitmapSource.Create(width, height, 300.0, 300.0,
      System.Windows.Media.PixelFormats.Rgb24, ((System.Windows.Media.Imaging.BitmapPalette)(
      null)),
      ((System.Array)(data)),
      stride);

  }

  /// <summary>
  /// Fills the three aggregate tables, then reworks two special rows. For context id, the row
  /// picked by IsUiPropertyStat gets its count and size recomputed over all nodes matching
  /// IsUiTaskNode. For owner, the row picked by IsUntaggedAggregate is renamed "Unknown" and
  /// recomputed over IsUntaggedOwnerNode nodes.
  /// </summary>
  public void CompareDumpsTables<T>(T ignored) {
    tagAggStatsTable = returnPropertyBasedAggStatsTable("Tag");
    contextIdAggStatsTable = returnPropertyBasedAggStatsTable("ContextId");

    AggregateStatsOnProperty nullContextIdAggStats;
    HeapNode[] boundContextIdNodes;

    // Seq.find throws KeyNotFoundException when no row matches, and the catch swaps in a
    // placeholder row.
    try {
      nullContextIdAggStats = Microsoft.FSharp.Collections.SeqModule.Find<
      HeapAnalyzer.AggregateStatsOnProperty>(
        (Microsoft.FSharp.Core.FSharpFunc<HeapAnalyzer.AggregateStatsOnProperty, bool>)new
        EventBindings.HeapRenderer.IsUiPropertyStat(), contextIdAggStatsTable);
    } catch (System.Exception) {
      nullContextIdAggStats = (new AggregateStatsOnProperty("", (double)(0)));
    }

    AggregateStatsOnProperty nullContextIdNodes = nullContextIdAggStats;
    string call = nullContextIdNodes.propVal;
    // Rows with an empty propVal, the placeholder included, skip the update.
    if (((!string.Equals(call, "")))) {
      System.Collections.Generic.IEnumerable<HeapAnalyzer.HeapNode> contextIdNodes =
          Microsoft.FSharp.Collections.SeqModule.Filter<
        HeapAnalyzer.HeapNode>(
          (Microsoft.FSharp.Core.FSharpFunc<HeapAnalyzer.HeapNode, bool>)new
          EventBindings.HeapRenderer.IsUiTaskNode(), heapNodes);

      boundContextIdNodes =
          Microsoft.FSharp.Collections.SeqModule.ToArray<HeapAnalyzer.HeapNode>(contextIdNodes);

      nullContextIdNodes.numNodes =
          Microsoft.FSharp.Collections.ArrayModule.Length<
        HeapAnalyzer.HeapNode>(
          boundContextIdNodes);

      // contextIdNodes is a lazy filter, so this call runs IsUiTaskNode over the whole heap again.
      nullContextIdNodes.totalSize =
          this.findSizeToPropTable(contextIdNodes);

      HeapAnalyzer.HeapDump dump =
        this;

      // Sorted again by AggregatePropValSelector, and only when a row was updated.
      dump.contextIdAggStatsTable =
          Microsoft.FSharp.Collections.SeqModule.ToArray<HeapAnalyzer.AggregateStatsOnProperty>(Microsoft.FSharp.Collections.SeqModule.SortBy<
        HeapAnalyzer.AggregateStatsOnProperty, string>(
        (Microsoft.FSharp.Core.FSharpFunc<HeapAnalyzer.AggregateStatsOnProperty, string>)new
        EventBindings.HeapRenderer.AggregatePropValSelector(), contextIdAggStatsTable));
    }

    ownerAggStatsTable = returnPropertyBasedAggStatsTable("Owner");

    AggregateStatsOnProperty nullOwner;
    HeapNode[] boundOwnerNodes1;

    try {
      nullOwner =
          Microsoft.FSharp.Collections.SeqModule.Find<
        HeapAnalyzer.AggregateStatsOnProperty>(

          (Microsoft.FSharp.Core.FSharpFunc<HeapAnalyzer.AggregateStatsOnProperty, bool>)new
          EventBindings.HeapRenderer.IsUntaggedAggregate(), ownerAggStatsTable);
    } catch (System.Exception) {
      nullOwner = (new AggregateStatsOnProperty("", (double)(0)));
    }

    AggregateStatsOnProperty nullOwnerNodes = nullOwner;
    string call1 =
      nullOwnerNodes.propVal;

    if (((!string.Equals(call1, "")))) {
      System.Collections.Generic.IEnumerable<HeapAnalyzer.HeapNode> ownerNodes =
          Microsoft.FSharp.Collections.SeqModule.Filter<
        HeapAnalyzer.HeapNode>(

          (Microsoft.FSharp.Core.FSharpFunc<HeapAnalyzer.HeapNode, bool>)new
          EventBindings.HeapRenderer.IsUntaggedOwnerNode(), heapNodes);

      boundOwnerNodes1 =
          Microsoft.FSharp.Collections.SeqModule.ToArray<HeapAnalyzer.HeapNode>(ownerNodes);

      // Renaming changes the sort key of this row, so the table is sorted again below.
      nullOwnerNodes.propVal = "Unknown";
      nullOwnerNodes.numNodes =
          Microsoft.FSharp.Collections.ArrayModule.Length<
        HeapAnalyzer.HeapNode>(
          boundOwnerNodes1);

      nullOwnerNodes.totalSize =
          this.findSizeToPropTable(ownerNodes);
    }

    HeapAnalyzer.HeapDump ownerDump =
      this;

    // Unlike the context-id sort, this one runs whether or not a row was found.
    ownerDump.ownerAggStatsTable =
      Microsoft.FSharp.Collections.SeqModule.ToArray<HeapAnalyzer.AggregateStatsOnProperty>(Microsoft.FSharp.Collections.SeqModule.SortBy<
      HeapAnalyzer.AggregateStatsOnProperty, string>(

        (Microsoft.FSharp.Core.FSharpFunc<HeapAnalyzer.AggregateStatsOnProperty, string>)new
        EventBindings.HeapRenderer.AggregatePropValProjection(), ownerAggStatsTable));

  }

  /// <summary>
  /// Returns, in input order, the items that RegexMatchPredicate built from text accepts.
  /// Cast&lt;object&gt; lets any non-generic collection be searched.
  /// </summary>
  public object[]
     SearchInCollection(System.Collections.IEnumerable nodes, string text) {
    System.Collections.Generic.IEnumerable<object> enumNodes =
      Microsoft.FSharp.Collections.SeqModule.Cast<object>(nodes);

    return
      (Microsoft.FSharp.Collections.SeqModule.ToArray<object>(Microsoft.FSharp.Collections.SeqModule.Filter<
      object>(

        (Microsoft.FSharp.Core.FSharpFunc<object, bool>)new
        EventBindings.HeapRenderer.RegexMatchPredicate(text), enumNodes)));

  }

  public HeapAnalyzer.GeneralStatsNode[] GeneralStats {
    get { return generalStatsTable; }
  }

  public HeapAnalyzer.NodeBySize[] FreeNodes {
    get { return freeNodesTable; }
  }

  public HeapAnalyzer.NodeBySize[] AllocatedNodes {
    get { return allocatedNodesTable; }
  }

  public HeapAnalyzer.HeapNode[] HeapNodes {
    get { return heapNodes; }
  }

  public HeapAnalyzer.AggregateStatsOnProperty[] TagAggStats {
    get { return tagAggStatsTable; }
  }

  public HeapAnalyzer.AggregateStatsOnProperty[] ContextIdAggStats {
    get { return contextIdAggStatsTable; }
  }

  public HeapAnalyzer.AggregateStatsOnProperty[] OwnerAggStats {
    get { return ownerAggStatsTable; }
  }

  public HeapAnalyzer.PropertyBySize[] ContextIdUsageTable {
    get { return propTable; }
  }

  public System.Windows.Media.Imaging.BitmapSource
     HeapDumpImage {
    get {
      // The first read pays for a 600 × 600 MakeBitMap, which also sets colorMap.
      if (heapDumpImage == null)
        heapDumpImage =
          this.MakeBitMap(600, 600);

      return heapDumpImage;
    }
  }

  public int HeapRawSize {
    get { return rawSize; }
  }

  /// <summary>
  /// Formatted with double.ToString in the current culture.
  /// </summary>
  public string HeapSize {
    get { return (totalActualSize.ToString() + " bytes"); }
  }

  public int NumHeapNodes {
    get { return heapNodes.Length; }
  }

  public double NumFreeNodes {
    get { return numFreeNodes; }
  }

  public string FreeSize {
    get { return (totalFree.ToString() + " bytes"); }
  }

  public double[] TopTenFree {
    get { return topTenFreeNodeSizes; }
  }

  public string SystemAllocatedSize {
    get { return (totalSystem.ToString() + " bytes"); }
  }

  internal System.Collections.Generic.IEnumerable
     <HeapAnalyzer.HeapNode> nodesOfType(HeapAnalyzer.HeapNodeType nodeType) {
    // The ContainsKey test keeps the F# map indexer from throwing KeyNotFoundException for a
    // missing type.
    if ((partitions.ContainsKey(nodeType)))
      return
        partitions[nodeType];

    return
      Microsoft.FSharp.Collections.SeqModule.Empty<HeapAnalyzer.HeapNode>();

  }

  internal System.Collections.Generic.IEnumerable
     <HeapAnalyzer.HeapNode>
     nodesOfProperty(string property) {
    // propPartition holds only allocated nodes, so a context id seen only on free nodes gives an
    // empty sequence.
    if ((propPartition.ContainsKey(property)))
      return
        propPartition[property];

    return
      Microsoft.FSharp.Collections.SeqModule.Empty<HeapAnalyzer.HeapNode>();

  }

  internal HeapAnalyzer.NodeBySize[]
     makeNodeSizeTable(System.Collections.Generic.IEnumerable
     <HeapAnalyzer.HeapNode> nodes) {
    // CountBy keyed by NodeSizeParser gives one (size, count) pair per distinct size in first-seen
    // order. For example, sizes 16, 32, 16 give (16, 2) and (32, 1), and each pair becomes a
    // NodeBySize.
    return
      (Microsoft.FSharp.Collections.SeqModule.ToArray<HeapAnalyzer.NodeBySize>(Microsoft.FSharp.Collections.SeqModule.Map<
      Tuple<int, int>, HeapAnalyzer.NodeBySize>(
        new
        EventBindings.HeapRenderer.TupleToNodeBySize(), Microsoft.FSharp.Collections.SeqModule.CountBy<
      HeapAnalyzer.HeapNode, int>(

        new
        EventBindings.HeapRenderer.NodeSizeParser(), nodes))));

  }

  internal Tuple<double, double>
     countAndSize(
       HeapAnalyzer.NodeBySize[] nodeSizeTable) {
    Microsoft.FSharp.Core.FSharpFunc<System.Tuple<double, double>, Microsoft.FSharp.Core.FSharpFunc
    <HeapAnalyzer.NodeBySize, System.Tuple<double, double>>>
      makeCountSizePair =
      new
      EventBindings.HeapRenderer.TupleToAccumulatorFactory();

    double count = 0;
    double size = 0;
    HeapAnalyzer.NodeBySize[] x = nodeSizeTable;

    // Folds from (0, 0) with a step built by TupleToAccumulatorFactory; callers read Item1 as the
    // count and Item2 as bytes.
    System.Tuple<double, double> result =
      Microsoft.FSharp.Collections.SeqModule.Fold<
    HeapAnalyzer.NodeBySize, System.Tuple<double, double>>(
      makeCountSizePair,
      new
      Tuple<double, double>(count, size), x);

    return result;
  }

  internal string getModNameForContextId(string contextId) {
    string modName;
    try {
      // Returns the first ContextIdModName whose id matches. No match, or any other exception,
      // gives "NA".
      modName =
        Microsoft.FSharp.Collections.SeqModule.Find<HeapAnalyzer.ContextIdModName>(
          new EventBindings.HeapRenderer.ContextIdMatchPredicate(contextId),
          contextIdMapDistinct).modName;
    } catch (System.Exception) {
      modName = "NA";
    }

    return modName;
  }

  /// <summary>
  /// Counts nodes of the whole heap, free and allocated, per value of the chosen property. Only
  /// "Tag", "ContextId" and "Owner" are accepted; any other name throws MatchFailureException.
  /// </summary>
  internal HeapAnalyzer.AggregateStatsOnProperty[]
     createAggregateStatsOnPropertyNodes(string property) {
    Microsoft.FSharp.Core.FSharpFunc<System.Tuple<string, int>, HeapAnalyzer.AggregateStatsOnProperty>
      toAggStats =
      new
      EventBindings.HeapRenderer.TupleToAggregateStats();

    HeapAnalyzer.HeapNode[] queryHeap =
      heapNodes;

    Microsoft.FSharp.Core.FSharpFunc<HeapAnalyzer.HeapNode, string>
      getProp;

    Microsoft.FSharp.Core.FSharpFunc<HeapAnalyzer.HeapNode[], System.Collections.Generic.IEnumerable
    <System.Tuple<string, int>>>
      f;

    if (string.Equals(property, "Tag")) {
      getProp = new EventBindings.HeapRenderer.NodeTagSelector();
      f = new EventBindings.HeapRenderer.NodeCountByTag(getProp);
    } else if (string.Equals(property, "ContextId")) {
      getProp = new EventBindings.HeapRenderer.NodeContextIdKey();
      f = new EventBindings.HeapRenderer.NodeCountByContextId(getProp);
    } else if (string.Equals(property, "Owner")) {
      getProp = new EventBindings.HeapRenderer.NodeToOwner();
      f = new EventBindings.HeapRenderer.NodeCountByOwner(getProp);
    } else {
      throw new Microsoft.FSharp.Core.MatchFailureException("HeapDump.fs", 284, 16);
    }

    // Each (value, count) pair becomes a row; the order is whatever the counter yields, and
    // returnPropertyBasedAggStatsTable sorts the rows afterwards.
    return
      (((Microsoft.FSharp.Collections.SeqModule.ToArray<HeapAnalyzer.AggregateStatsOnProperty>(Microsoft.FSharp.Collections.SeqModule.Map<
      System.Tuple<string, int>, HeapAnalyzer.AggregateStatsOnProperty>(
        toAggStats, f.Invoke(queryHeap))))));

  }

  /// <summary>
  /// Groups all nodes by the same three property names, with a separate key selector per name. Any
  /// other name throws MatchFailureException.
  /// </summary>
  internal Microsoft.FSharp.Collections.FSharpMap<string, System.Collections.Generic.IEnumerable
  <HeapAnalyzer.HeapNode>>
     partitionByProperty(string property) {
    HeapAnalyzer.HeapNode[] queryHeap =
      heapNodes;

    Microsoft.FSharp.Core.FSharpFunc<HeapAnalyzer.HeapNode, string>
      getProp;

    Microsoft.FSharp.Core.FSharpFunc<HeapAnalyzer.HeapNode[], System.Collections.Generic.IEnumerable
    <System.Tuple<string, System.Collections.Generic.IEnumerable
    <HeapAnalyzer.HeapNode>>>>
      f;

    if (string.Equals(property, "Tag")) {
      getProp = new EventBindings.HeapRenderer.NodeTagGroupKey();
      f = new EventBindings.HeapRenderer.NodeGroupByTag(getProp);
    } else if (string.Equals(property, "ContextId")) {
      getProp = new EventBindings.HeapRenderer.NodeContextIdGroupKey();
      f = new EventBindings.HeapRenderer.NodeGroupByContextId(getProp);
    } else if (string.Equals(property, "Owner")) {
      getProp = new EventBindings.HeapRenderer.NodeOwnerGroupKey();
      f = new EventBindings.HeapRenderer.NodeGroupByOwner(getProp);
    } else {
      throw new Microsoft.FSharp.Core.MatchFailureException("HeapDump.fs", 292, 51);
    }

    return
      (Microsoft.FSharp.Collections.MapModule.OfSeq<string, System.Collections.Generic.IEnumerable
      <HeapAnalyzer.HeapNode>>(
      f.Invoke(queryHeap)));

  }

  internal System.Collections.Generic.IEnumerable
     <HeapAnalyzer.HeapNode>
     getNodesFromPartitionByProperty
     (
       Microsoft.FSharp.Collections.FSharpMap<string, System.Collections.Generic.IEnumerable
       <HeapAnalyzer.HeapNode>> partition, string property) {
    // Same missing-key rule as nodesOfType, applied to a partition map passed in by the caller.
    if ((partition.ContainsKey(property)))
      return
        partition[property];

    return
      Microsoft.FSharp.Collections.SeqModule.Empty<HeapAnalyzer.HeapNode>();

  }

  internal void
     updateTotalSize(
       HeapAnalyzer.AggregateStatsOnProperty[] propertyTable,
       Microsoft.FSharp.Collections.FSharpMap<string, System.Collections.Generic.IEnumerable
       <HeapAnalyzer.HeapNode>> partition) {
    // AggregateTotalSizeSetter receives this dump and the partition and runs once per row.
    Microsoft.FSharp.Collections.SeqModule.Iterate<HeapAnalyzer.AggregateStatsOnProperty>(
      (Microsoft.FSharp.Core.FSharpFunc<HeapAnalyzer.AggregateStatsOnProperty, Microsoft.FSharp.Core.Unit>)new
      EventBindings.HeapRenderer.AggregateTotalSizeSetter(this, partition), propertyTable);

  }

  /// <summary>
  /// Steps run in this order: count rows per value, group nodes by the same property, set each
  /// row's size from its group, then sort by propVal.
  /// </summary>
  internal HeapAnalyzer.AggregateStatsOnProperty[]
     returnPropertyBasedAggStatsTable(string property) {
    HeapAnalyzer.AggregateStatsOnProperty[] propertyTable =
      this.createAggregateStatsOnPropertyNodes(property);

    Microsoft.FSharp.Collections.FSharpMap<string, System.Collections.Generic.IEnumerable
    <HeapAnalyzer.HeapNode>>
      partition =
      this.partitionByProperty(property);

    this.updateTotalSize(propertyTable, partition);

    return
      Microsoft.FSharp.Collections.SeqModule.ToArray<HeapAnalyzer.AggregateStatsOnProperty>(Microsoft.FSharp.Collections.SeqModule.SortBy<
    HeapAnalyzer.AggregateStatsOnProperty, string>(
      (Microsoft.FSharp.Core.FSharpFunc<HeapAnalyzer.AggregateStatsOnProperty, string>)new
      EventBindings.HeapRenderer.AggregatePropValKey(), propertyTable));

  }

  internal System.Windows.Media.Color getColor(HeapAnalyzer.HeapNode hn) {
    System.Windows.Media.Color res;
    try {
      // The map indexer throws for an absent type, and throws as well while colorMap is still
      // null; both cases fall to gray.
      res =
        colorMap[hn.nodeType];

    } catch (Exception) {
      res = System.Windows.Media.Colors.Gray;
    }

    return res;
  }

}

[Serializable]
[System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = (false))]
public class UiElementAttribute : System.Attribute {
  /// <summary>
  /// Null when the parameterless constructor is used.
  /// </summary>
  internal string name;

  public UiElementAttribute(string name) {
    this.name = name;
  }

  /// <summary>
  /// The parameterless form leaves the element name null.
  /// </summary>
  public UiElementAttribute() : this(null) {
  }


  public string Name {
    get { return name; }
  }

}

[Serializable]
[Microsoft.FSharp.Core.AbstractClass]
public abstract class UiObject<T> where T : System.Windows.FrameworkElement {
  /// <summary>
  /// The view's root element; the cast in the constructor throws InvalidCastException when the root
  /// is not a T.
  /// </summary>
  internal T uiObj;
  /// <summary>
  /// Set to 1 once the view is loaded; Element calls FailInit, which throws, while it is below 1.
  /// </summary>
  internal int initState;

  /// <summary>
  /// Loads the view compiled from the named .xaml file and fills every [UiElement] field with the
  /// element of that name in it (the attribute's Name, else the field's name).
  /// </summary>
  protected UiObject(string viewName) {
    // A relative pack URI into this assembly's HeapAnalyzer folder.
    uiObj = (T)System.Windows.Application.LoadComponent(new Uri("/HeapAnalyzer;component/HeapAnalyzer/" + viewName, UriKind.Relative));
    initState = 1;
    // GetType() is the runtime subclass, so that subclass's fields are bound. Type.GetFields()
    // returns only public fields, so a non-public [UiElement] field is not bound.
    foreach (Tuple<System.Reflection.FieldInfo, string> field in Microsoft.FSharp.Collections.SeqModule.Choose(
               new EventBindings.UiElementHelpers.FieldNameSelector(), GetType().GetFields())) {
      object element = uiObj.FindName(field.Item2);
      // The message names the missing element and the view.
      if (element == null)
        new EventBindings.UiElementHelpers.ExceptionThrower().Invoke("Element " + field.Item2 + " is missing from " + viewName);
      // Reflection throws ArgumentException when the element's type does not fit the field.
      field.Item1.SetValue(this, element);
    }
  }

  public T Element {
    get {
      if (this.initState < 1)
        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();

      return uiObj;
    }
  }

}

[Serializable]
public class ListEntry {
  /// <summary>
  /// Stored as given; only the setter validates.
  /// </summary>
  internal string myEntry;
  internal int myIndex;
  /// <summary>
  /// Fixed at construction; picks which parse rule the setter uses.
  /// </summary>
  internal bool isHex;

  public ListEntry(int index, string entryString, bool hex) {
    myEntry = entryString;
    myIndex = index;
    isHex = hex;
  }


  /// <summary>
  /// Reads back the kept text. The new text is kept only if it parses as an Int32 in the mode chosen by isHex;
  /// otherwise the old value stays and a debug line is logged. The parsed number itself is
  /// discarded. Decimal mode accepts "-5" but rejects "4294967295". Hex mode accepts "FF" and
  /// "FFFFFFFF" but rejects "0xFF", because HexNumber allows no prefix or sign.
  /// </summary>
  public string EntryString {
    get { return myEntry; }
    set {
      int parsed;

      if (!isHex) {
        if (Int32.TryParse(value, out parsed)) {
          myEntry = value;
          return;
        }

        Log.Debug.Invoke("Invalid integer string.");
        return;
      }

      // A null provider means the current culture. A null value fails to parse in either mode and
      // leaves the old text in place.
      if (Int32.TryParse(value, System.Globalization.NumberStyles.HexNumber, null, out parsed)) {
        myEntry = value;
        return;
      }

      Log.Debug.Invoke("Invalid Hex string.");
    }
  }

}

[Serializable]
public class ComparedAggTableEntry {
  internal string property;
  internal double bTotalSize;
  internal double bNumOfNodes;
  internal double aTotalSize;
  internal double aNumOfNodes;

  /// <summary>
  /// The parameter order is count then size for each pair, while the fields are declared size
  /// first.
  /// </summary>
  public ComparedAggTableEntry(
    string property,
    double bNumOfNodes,
    double bTotalSize,
    double aNumOfNodes,
    double aTotalSize) {
    this.property = property;
    this.bNumOfNodes = bNumOfNodes;
    this.bTotalSize = bTotalSize;
    this.aNumOfNodes = aNumOfNodes;
    this.aTotalSize = aTotalSize;
  }

  public string Property { get { return property; } }

  public double BNumOfNodes { get { return bNumOfNodes; } }

  public double BTotalSize { get { return bTotalSize; } }

  public double ANumOfNodes { get { return aNumOfNodes; } }

  public double ATotalSize { get { return aTotalSize; } }

}

/// <summary>
/// A four-case kind whose cases are the shared instances TOTAL, SPLIT, PAGE and MODULE, tagged 0 to
/// 3. Equality, ordering and hashing compare tags only.
/// </summary>
[Serializable]
[System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto,
CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class HeapStatsType : System.IEquatable<HeapStatsType>, System.Collections.IStructuralEquatable,
  System.IComparable<HeapStatsType>, System.IComparable, System.Collections.IStructuralComparable {

  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly int _tag;

  /// <summary>
  /// The constructor is internal, so code outside the assembly can reach only these four instances.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly HeapAnalyzer.HeapStatsType _unique_TOTAL = new HeapStatsType(0);

  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly HeapAnalyzer.HeapStatsType _unique_SPLIT = new HeapStatsType(1);

  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly HeapAnalyzer.HeapStatsType _unique_PAGE = new HeapStatsType(2);

  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly HeapAnalyzer.HeapStatsType _unique_MODULE = new HeapStatsType(3);

  [System.Diagnostics.DebuggerNonUserCode()]
  internal HeapStatsType(int _tag) {
    this._tag = _tag;
  }

  [System.Diagnostics.DebuggerNonUserCode()]
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)
    ]
  public static HeapAnalyzer.HeapStatsType MODULE {
    get { return HeapAnalyzer.HeapStatsType._unique_MODULE; }
  }

  [System.Diagnostics.DebuggerNonUserCode()]
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)
    ]
  public bool IsMODULE {
    [System.Diagnostics.DebuggerNonUserCode()]
    get { return ((this.Tag) == (3)); }
  }

  [System.Diagnostics.DebuggerNonUserCode()]
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  public static HeapAnalyzer.HeapStatsType PAGE {
    get { return HeapAnalyzer.HeapStatsType._unique_PAGE; }
  }

  [System.Diagnostics.DebuggerNonUserCode()]
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  public bool IsPAGE {
    [System.Diagnostics.DebuggerNonUserCode()]
    get { return ((this.Tag) == (2)); }
  }

  [System.Diagnostics.DebuggerNonUserCode()]
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)
    ]
  public static HeapAnalyzer.HeapStatsType SPLIT {
    get { return HeapAnalyzer.HeapStatsType._unique_SPLIT; }
  }

  [System.Diagnostics.DebuggerNonUserCode()]
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)
    ]
  public bool IsSPLIT {
    [System.Diagnostics.DebuggerNonUserCode()]
    get { return ((this.Tag) == (1)); }
  }

  [System.Diagnostics.DebuggerNonUserCode()]
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)
    ]
  public static HeapAnalyzer.HeapStatsType TOTAL {
    get { return HeapAnalyzer.HeapStatsType._unique_TOTAL; }
  }

  [System.Diagnostics.DebuggerNonUserCode()]
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)
    ]
  public bool IsTOTAL {
    [System.Diagnostics.DebuggerNonUserCode()]
    get { return ((this.Tag) == (0)); }
  }

  [System.Diagnostics.DebuggerNonUserCode()]
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)
    ]
  public int Tag {
    [System.Diagnostics.DebuggerNonUserCode()]
    get { return _tag; }
  }

  [System.Diagnostics.DebuggerNonUserCode()]
  [System.Runtime.CompilerServices.SpecialName()]
  internal object __DebugDisplay() {
    // "%+0.8A" is F# structured formatting; the debugger shows its text through DebuggerDisplay.
    Microsoft.FSharp.Core.FSharpFunc<HeapAnalyzer.HeapStatsType, string>
      PrintFormatToString =

        Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc
        <HeapAnalyzer.HeapStatsType, string>>(
          new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<HeapAnalyzer.HeapStatsType
          , string>,
          Microsoft.FSharp.Core.Unit, string,
          string, string>("%+0.8A"));

    return
      PrintFormatToString.Invoke(this);

  }

  /// <summary>
  /// Orders by tag, TOTAL &lt; SPLIT &lt; PAGE &lt; MODULE, and returns the tag difference: PAGE
  /// against TOTAL gives 2 − 0 = 2. A null argument gives 1, so null sorts first.
  /// </summary>
  public int CompareTo(HeapAnalyzer.HeapStatsType obj) {
    if (this is HeapAnalyzer.HeapStatsType) {
      if (obj is HeapAnalyzer.HeapStatsType) {
        int thisTag =
          this._tag;

        int otherTag =
          obj._tag;

        if (((thisTag) == (otherTag)))
          return 0;
        else
          return
            (thisTag) - (otherTag);
      } else
        return 1;

    } else
      return obj is HeapAnalyzer.HeapStatsType ? -1 : 0;

  }

  /// <summary>
  /// The cast throws InvalidCastException for an object of another type; null gives 1.
  /// </summary>
  public int CompareTo(object obj) {
    return
      CompareTo(((HeapAnalyzer.HeapStatsType)(obj)));

  }

  /// <summary>
  /// The comparer is not used; the result matches CompareTo(HeapStatsType).
  /// </summary>
  public int CompareTo(object obj, System.Collections.IComparer comp) {
    HeapAnalyzer.HeapStatsType other =
      ((HeapAnalyzer.HeapStatsType)(obj));

    if (this is HeapAnalyzer.HeapStatsType) {
      if (other is HeapAnalyzer.HeapStatsType)
        if (this._tag == other._tag)
          return 0;
        else
          return
            (this._tag) - (other._tag);
      else
        return 1;

    } else
      return obj is HeapAnalyzer.HeapStatsType ? -1 : 0;

  }

  /// <summary>
  /// The hash equals the tag, so equal tags hash alike; the comparer is not used.
  /// </summary>
  public int GetHashCode(System.Collections.IEqualityComparer comp) {
    if (this is HeapAnalyzer.HeapStatsType) {
      switch (this.Tag) {
      case 1:
        return 1;
      case 2:
        return 2;
      case 3:
        return 3;
      default:
        return 0;
      }
    }

    return 0;
  }

  public sealed override int GetHashCode() {
    return
      GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);

  }

  /// <summary>
  /// A null obj or one of another type yields false.
  /// </summary>
  public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
    if (this is HeapAnalyzer.HeapStatsType) {
      HeapAnalyzer.HeapStatsType other =
        obj as HeapAnalyzer.HeapStatsType;

      if (other is HeapAnalyzer.HeapStatsType)
        return ((this._tag) == (other._tag));
      else
        return false;

    } else
      return !(obj is HeapAnalyzer.HeapStatsType);

  }

  /// <summary>
  /// Tag 0 falls to the default branch and prints TOTAL.
  /// </summary>
  public override string ToString() {
    switch (this.Tag) {
    case 1:
      return "SPLIT";
    case 2:
      return "PAGE";
    case 3:
      return "MODULE";
    default:
      return "TOTAL";
    }
  }

  public bool Equals(HeapAnalyzer.HeapStatsType obj) {
    if (this is HeapAnalyzer.HeapStatsType) {
      if (obj is HeapAnalyzer.HeapStatsType)
        return (this._tag) == (obj._tag);
      else
        return false;

    } else
      return !(obj is HeapAnalyzer.HeapStatsType);

  }

  /// <summary>
  /// Anything that is not a HeapStatsType, null included, is unequal.
  /// </summary>
  public sealed override bool Equals(object obj) {
    HeapAnalyzer.HeapStatsType other =
      obj as HeapAnalyzer.HeapStatsType;

    if (other is HeapAnalyzer.HeapStatsType)
      return Equals(other);

    return false;
  }

}

}
