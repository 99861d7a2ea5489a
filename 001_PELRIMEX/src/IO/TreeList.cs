/*
 * Builds and queries a forest of NFolder trees kept in RootNodes. AddPath splits a path on Str.DS
 * and walks down from the roots, matching each part by name under Str.Case. It creates whatever
 * levels are missing and stores the file count on the deepest folder. The Get methods rebuild
 * chains, roots and path strings by walking Parent links upward and joining with Str.DSC.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PELRIMEX.IO
{

    public sealed class TreeList
    {

        List<INode> RootNodes = new List<INode>();
        readonly string[] SP = new string[] { Str.DS };

        /// <summary>
        /// Drops the root list, so any later Add call on this instance throws
        /// NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            RootNodes = null;
        }

        /// <summary>
        /// Trailing Str.DSC characters are cut from the name before it becomes a root; no check is
        /// made for an existing root with the same name.
        /// </summary>
        public void AddRootFolder(NFolder folder)
        {
            folder.Name = folder.Name.TrimEnd(Str.DSC);
            RootNodes.Add(folder);
        }

        /// <summary>
        /// Returns an existing child folder of the same name (compared with Str.Case) and leaves
        /// the passed folder unattached; only when none exists is the passed folder linked in, so
        /// callers should continue with the returned node.
        /// </summary>
        public NFolder AddFolder(NFolder to, NFolder folder)
        {
            INode existing = to.Children.Find(n => n.Name.Equals(folder.Name, Str.Case) && (n is NFolder));
            if (existing == null)
            {
                folder.Parent = to;
                to.Children.Add(folder);
                return folder;
            } else {
                return (NFolder)existing;
            }
        }

        public void AddPath(string path, int fileCount)
        {
            string[] parts = path.Split(SP, Str.RemEmpty);
            // When the path begins with Str.DSS, that prefix is put in front of the first part so
            // the first root-level name carries it.
            if (path.StartsWith(Str.DSS))
                parts[0] = Str.DSS + parts[0];

            // Locate node
            var currentLayer = RootNodes;
            NFolder currentNode = null;
            INode currentFolder;
            int total = parts.Length;

            // Example: with C: > a already present, parts [C:, a, b, c] match at indexes 0 and 1
            // and miss at 2, so b and c are created and b is hung under a.
            for (int index = 0; index < total; ++index)
            {
                currentFolder = currentLayer.Find(n => n.Name.Equals(parts[index], Str.Case) && (n is NFolder));
                if (currentFolder == null)
                {
                    // One node for the missing level and each deeper part; the inner loop advances
                    // index to total, so both loops end after this block.
                    var newNodes = new NFolder[total - index];

                    // Create nodes for remaining keys
                    int newIndex = 0;
                    while (index < total)
                        newNodes[newIndex++] = new NFolder(parts[index++]);

                    // Number of created nodes
                    total = newIndex;

                    // Add nodes to the root
                    if (currentNode == null)
                        RootNodes.Add(newNodes[0]);
                    else
                        currentNode.Children.Add(newNodes[0]);

                    // Null when the miss is at the first level, which makes the first new node a
                    // root.
                    newNodes[0].Parent = currentNode;

                    // Save the file count as well
                    newNodes[total - 1].FileCount = fileCount;

                    // Assign their parents
                    for (int i = 1; i < total; ++i)
                    {
                        newNodes[i - 1].Children.Add(newNodes[i]);
                        newNodes[i].Parent = newNodes[i - 1];
                    }

                    break;
                }
                else
                {
                    currentLayer = (currentNode = (currentFolder as NFolder)).Children;
                    // A path whose every level exists already gets the file count on its last one.
                    if (index == total - 1)
                        currentNode.FileCount = fileCount;
                }
            }
        }

        public List<string> GetFolderChain(NFolder folder)
        {
            List<string> chain = new List<string>();

            while (true)
            {
                chain.Add(folder.Name);
                if (folder.Parent == null)
                    break;
                else
                    folder = folder.Parent;
            }

            chain.Reverse();

            return chain;
        }

        public string GetFolderRoot(NFolder folder)
        {
            while (true)
            {
                if (folder.Parent == null)
                    return folder.Name;
                else
                    folder = folder.Parent;
            }
        }

        public string GetPath(NFolder folder)
        {
            StringBuilder sb = new StringBuilder();

            while (true)
            {
                sb.Insert(0, folder.Name);
                if (folder.Parent == null)
                {
                    // As in NFolder.Path, only a lone two-character root gets a trailing Str.DSC.
                    if (sb.Length == 2)
                        sb.Append(Str.DSC);
                    break;
                }
                else {
                    sb.Insert(0, Str.DSC);
                    folder = folder.Parent;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Joins every ancestor name and the file name with Str.DSC; the file needs a non-null
        /// Parent, and no two-character case is needed because a separator always precedes the file
        /// name.
        /// </summary>
        public string GetPath(NFile file)
        {
            StringBuilder sb = new StringBuilder(file.Name);
            NFolder folder = file.Parent;

            while (true)
            {
                sb.Insert(0, Str.DSC);
                sb.Insert(0, folder.Name);
                if (folder.Parent == null)
                    break;
                else
                    folder = folder.Parent;
            }

            return sb.ToString();
        }

    }

}
