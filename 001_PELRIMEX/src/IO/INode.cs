/*
 * Minimal contract for tree nodes: a name plus the folder that holds them.
 */
namespace PELRIMEX.IO
{
    public interface INode
    {
        NFolder Parent { get; set; }
        string Name { get; set; }
    }
}
