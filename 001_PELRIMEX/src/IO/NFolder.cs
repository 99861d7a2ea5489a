/*
 * Models one folder in an in-memory folder tree. Each folder knows its parent and keeps a list of
 * child nodes, and a null Parent marks a root. Path, PathChain and Root rebuild their results by
 * walking Parent links upward on every call, so a renamed or re-parented ancestor shows up at
 * once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PELRIMEX.IO
{

    public sealed class NFolder : INode
    {

        public NFolder Parent { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Holds folders or any other INode in insertion order; FileCount is a plain value set from
        /// outside, not counted from Children.
        /// </summary>
        public List<INode> Children { get; set; }
        public int FileCount { get; set; }

        public NFolder(string name)
        {
            Name = name;
            Children = new List<INode>();
        }

        public NFolder(string name, NFolder parent)
        {
            Name = name;
            Parent = parent;
            Children = new List<INode>();
        }

        /// <returns>path based on folder parents</returns>
        public string Path
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                NFolder current = this;

                while (true)
                {
                    sb.Insert(0, current.Name);
                    if (current.Parent == null)
                    {
                        // Only a whole path two characters long, meaning a root with a
                        // two-character name such as C:, gets a trailing separator, giving C:\ on
                        // Windows; C: with child a gives C:\a and no extra one.
                        if (sb.Length == 2)
                            sb.Append(System.IO.Path.DirectorySeparatorChar);
                        break;
                    }
                    else
                    {
                        sb.Insert(0, System.IO.Path.DirectorySeparatorChar);
                        current = current.Parent;
                    }
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Names run from the root down to this folder: they are gathered upward and then reversed,
        /// and a root alone gives a one-item list.
        /// </summary>
        public List<string> PathChain
        {
            get
            {
                List<string> chain = new List<string>();
                NFolder current = this;

                while (true)
                {
                    chain.Add(current.Name);
                    if (current.Parent == null)
                        break;
                    else
                        current = current.Parent;
                }

                chain.Reverse();

                return chain;
            }
        }

        public string Root
        {
            get
            {
                NFolder current = this;

                while (true)
                {
                    if (current.Parent == null)
                        return current.Name;
                    else
                        current = current.Parent;
                }
            }
        }

    }


}
