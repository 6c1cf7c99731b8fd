/// <summary>
/// Wraps a root CellTreeNode; the parameterless constructor leaves RootNode null.
/// </summary>
public class CellTree
{
    public CellTree()
    {
    }

    public CellTree(CellTreeNode root)
    {
        RootNode = root;
    }

    public CellTreeNode RootNode { get; private set; }
}
