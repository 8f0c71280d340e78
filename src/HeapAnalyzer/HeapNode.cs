using System;
using System.Globalization;

namespace HeapAnalyzer {

/// <summary>
/// Whether a heap node is free or allocated (its "free" column is 1 for a free node).
/// </summary>
public enum HeapNodeType {
  Free,
  Allocated
}

/// <summary>
/// One heap node, kept as the fields of its dump row: Address,pLink1,pLink2,pLink3 (the tag),free,
/// Owner,dwSize,dwFlags,TaskName,AppClsId (the context id),ts,NodeTrailer.
/// </summary>
[Serializable]
public class HeapNode {
  internal string[] row;
  internal int addressInt;
  internal HeapNodeType nodeType;

  public HeapNode(string line) {
    row = line.Split(',');
    // An address that is not hex leaves 0, which NodeHasAddress drops.
    Int32.TryParse(GetField(row, 0).Substring(2), NumberStyles.HexNumber, null, out addressInt);
    nodeType = string.Equals(GetField(row, 4), "1") ? HeapNodeType.Free : HeapNodeType.Allocated;
  }

  /// <summary>
  /// A field past the end of the row is "".
  /// </summary>
  internal string GetField(string[] fields, int n) {
    return n < fields.Length ? fields[n] : "";
  }

  public string Address { get { return GetField(row, 0); } }

  public string Tag { get { return GetField(row, 3); } }

  public string Owner { get { return GetField(row, 5); } }

  public string Size { get { return GetField(row, 6); } }

  public string TaskName { get { return GetField(row, 8); } }

  public string ContextId { get { return GetField(row, 9); } }

  public override string ToString() {
    return string.Join(",", row);
  }
}

/// <summary>
/// The nodes of one size: how many, and their share of the largest size * count of the table.
/// </summary>
[Serializable]
public class NodeBySize {
  internal double size;
  internal int count;
  internal double percent;

  public NodeBySize(double size, int count) {
    this.size = size;
    this.count = count;
  }

  public void SetPercent(double maxTotalSize) {
    percent = Math.Ceiling(size * count * 100 / maxTotalSize);
  }

  public double Size { get { return size; } }

  public int Count { get { return count; } }

  public double Percent { get { return percent; } }

  public override string ToString() {
    return size + "," + count + "," + percent;
  }
}

/// <summary>
/// The bytes that the nodes of one property value (a context id) take, with its module name.
/// </summary>
[Serializable]
public class PropertyBySize {
  internal string property;
  internal int numNodes;
  internal int totalSize;
  internal double percent;
  internal string modname;

  public PropertyBySize(string property, int numNodes) {
    this.property = property;
    this.numNodes = numNodes;
  }

  public string ContextId { get { return property; } }

  public string ModName { get { return modname; } }

  public int NumNodes { get { return numNodes; } }

  public int TotalSize { get { return totalSize; } }

  public double Percent { get { return percent; } }

  public override string ToString() {
    return property + "," + modname + "," + numNodes + "," + totalSize + "," + percent;
  }
}

[Serializable]
public class GeneralStatsNode {
  internal string propName;
  internal string propVal;

  public GeneralStatsNode(string propName, string propVal) {
    this.propName = propName;
    this.propVal = propVal;
  }

  public string PropName { get { return propName; } }

  public string PropVal { get { return propVal; } }
}

/// <summary>
/// The node count and bytes of one value of a property (tag, context id or owner).
/// </summary>
[Serializable]
public class AggregateStatsOnProperty {
  internal string propVal;
  internal double numNodes;
  internal double totalSize;

  public AggregateStatsOnProperty(string propVal, double numNodes) {
    this.propVal = propVal;
    this.numNodes = numNodes;
  }
}

[Serializable]
public class ContextIdModName {
  internal string contextId;
  internal string modName;

  public ContextIdModName(string contextId, string modName) {
    this.contextId = contextId;
    this.modName = modName;
  }
}

}
