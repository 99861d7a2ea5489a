/*
 * Removes a given list of files on the SingleThread worker thread, in one of three ways chosen by
 * Mode: permanent deletion, sending to the recycle bin, or moving into the WhereToMove folder. The
 * constructor stores the list and options, and the base class's DoWork then runs Job. Job walks
 * the list in order, checks Cancelled before each file and sets Progress.Progress to the number of
 * files tried so far. Each success lowers the directory's shared file count through
 * NFile.DirFileCount and raises FilesProcessed, and delete and recycle also add the file's size to
 * FreedSpace. Failures never stop the loop; their messages are collected in Err instead.
 */
using System;
using System.Collections.Generic;
using PELRIMEX.API;
using PELRIMEX.Translate;
using Microsoft.VisualBasic.FileIO;

namespace PELRIMEX.IO
{
	internal sealed class FileRemover : Threads.SingleThread
	{
		/// <summary>
		/// Non-random return error, like app freeze on file being operated
		/// </summary>
		public List<string> Err;
		//
		public int FilesProcessed;
		//
		public int FilesCount;
		/// <summary>
		/// Freed space
		/// </summary>
		public ulong FreedSpace;
		//
		// Settings
		// Vars
		public FileRemoveMode Mode;
		public bool DeleteReadOnly;
		public bool SortMovedFiles;
		public bool MoveFilesToTree;
		// Arrs
		private readonly List<NFileSize> F;
		// Non-user const
		private readonly string Ds;
		/// <summary>
		/// Target folder for Move mode; when it is null, Move mode touches no file and leaves every
		/// counter at zero.
		/// </summary>
		private readonly string WhereToMove;
		//
		private const string LB = " (";
		/// <summary>
		/// LB and RB wrap the copy number used when a target name is taken, giving names such as
		/// report (2).txt.
		/// </summary>
		private const string RB = ")";
		private const string UNKN = "_unknown";
		private const string DOT = ".";
		/// <summary>
		/// Stripped from directory paths in tree mode, so a source folder C:\Data becomes the
		/// folder C\Data under the target.
		/// </summary>
		private const string DD = ":";
		// Alloc
		/// <param name="files">List of files</param>
		public FileRemover(List<NFileSize> files, FileRemoveMode mode, bool deleteReadOnly, string whereToMove, bool sortMovedFiles, bool moveFilesToTree)
		{
			Err = new();
			DeleteReadOnly = true;
			Ds = System.IO.Path.DirectorySeparatorChar.ToString();
			//
			F = files;
			// The count is taken once here and every loop runs to it, so the list must not shrink
			// before Job finishes.
			FilesCount = F.Count;
			Mode = mode;
			DeleteReadOnly = deleteReadOnly;
			WhereToMove = whereToMove;
			SortMovedFiles = sortMovedFiles;
			MoveFilesToTree = moveFilesToTree;
			//
			ReportProgress = true;
			// The base class raises its done and progress events from this timer, so the UI sees
			// the counters up to 300 ms late.
			TimerInterval = 300;
		}
		// Methods
		// Search and destroy
		protected override void Job(object? sender)
		{
			// Send to recycle bin
			bool Recycle(string file)
			{
				try
				{
					if (System.IO.File.Exists(file))
					{
						// Only error dialogs are shown, and the file goes to the recycle bin
						// instead of being erased.
						FileSystem.DeleteFile(file, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin, UICancelOption.DoNothing);
						return true;
					}
					else Err.Add(Trans.Get("File missing:") + ' ' + file);
				}
				catch (Exception e)
				{
					Err.Add(e.Message);
				}
				return false;
			}
			//
			bool ForceDelete(string file)
			{
				try
				{
					if (System.IO.File.Exists(file))
					{
						System.IO.File.Delete(file);
						return true;
					}
					else Err.Add(Trans.Get("File missing:") + ' ' + file);
				}
				catch (UnauthorizedAccessException)
				{
					// Remove "read-only"
					try
					{
						// Clearing the attributes to Normal drops read-only, then the delete is
						// tried once more; a second failure lands in Err.
						System.IO.File.SetAttributes(file, System.IO.FileAttributes.Normal);
						System.IO.File.Delete(file);
						return true;
					}
					catch (Exception e)
					{
						Err.Add(e.Message);
					}
				}
				catch (Exception e)
				{
					Err.Add(e.Message);
				}
				return false;
			}
			//
			Env.PreventSleep(false);
			//
			switch (Mode)
			{
				// Erase
				case FileRemoveMode.Delete:
					if (DeleteReadOnly)
					{
						for (int i = 0; i < FilesCount; i++)
						{
							if (Cancelled) break;
							if (ForceDelete(F[i].File.Path))
							{
								F[i].File.DirFileCount--;
								FreedSpace += F[i].Size;
								FilesProcessed++;
							}
							// Set whether or not the file succeeded, so progress counts files
							// tried, not files removed.
							Progress.Progress = i + 1;
						}
					}
					else
					{
						for (int i = 0; i < FilesCount; i++)
						{
							if (Cancelled) break;
							if (DeleteFile(F[i].File.Path))
							{
								F[i].File.DirFileCount--;
								FreedSpace += F[i].Size;
								FilesProcessed++;
							}
							Progress.Progress = i + 1;
						}
					}
					break;
				// Recycle Bin
				case FileRemoveMode.Recycle:
					for (int i = 0; i < FilesCount; i++)
					{
						if (Cancelled) break;
						if (Recycle(F[i].File.Path))
						{
							F[i].File.DirFileCount--;
							FreedSpace += F[i].Size;
							FilesProcessed++;
						}
						Progress.Progress = i + 1;
					}
					break;
				// Move
				case FileRemoveMode.Move:
					if (WhereToMove != null)
					{
						string dir;
						string where;
						string ext;
						string file;
						int copyNumber;
						//
						// Move files to dir based on their extension
						if (SortMovedFiles)
						{
							for (int i = 0; i < FilesCount; i++)
							{
								if (Cancelled) break;
								try
								{
									ext = F[i].File.Ext;
									// A file without an extension goes to the _unknown folder and
									// keeps an empty ext, so its copies get no dot, for example
									// README (2).
									if (ext == String.Empty)
										dir = WhereToMove + Ds + UNKN;
									else
									{
										dir = WhereToMove + Ds + ext;
										ext = DOT + ext;
									}
									if (!System.IO.Directory.Exists(dir))
										System.IO.Directory.CreateDirectory(dir);
									// On a name clash, numbering starts at 2 and climbs to the
									// first free name: photo.jpg becomes photo (2).jpg, or photo
									// (3).jpg if that is taken too.
									if (System.IO.File.Exists(where = (dir + Ds + F[i].File.Name)))
									{
										file = dir + Ds + Paths.GetNameWithoutExt(F[i].File.Name);
										copyNumber = 2;
										while (System.IO.File.Exists(file + LB + copyNumber + RB + ext))
										{
											copyNumber++;
										}
										System.IO.File.Move(F[i].File.Path, file + LB + copyNumber + RB + ext);
									}
									else
										System.IO.File.Move(F[i].File.Path, where);
									F[i].File.DirFileCount--;
									FilesProcessed++;
								}
								catch (Exception e)
								{
									Err.Add(e.Message);
								}
								Progress.Progress = i + 1;
							}
						}
						// Move files to same catalogue where they were from (with folder structure)
						else if (MoveFilesToTree)
						{
							for (int i = 0; i < FilesCount; i++)
							{
								if (Cancelled) break;
								try
								{
									ext = F[i].File.Ext;
									if (ext != String.Empty) ext = DOT + ext;
									dir = WhereToMove + Ds + F[i].File.DirPath.Replace(DD, String.Empty);
									// CreateDirectory also builds any missing parent folders and
									// does nothing if the folder already exists.
									System.IO.Directory.CreateDirectory(dir);
									if (System.IO.File.Exists(where = (dir + Ds + F[i].File.Name)))
									{
										file = dir + Ds + Paths.GetNameWithoutExt(F[i].File.Name);
										copyNumber = 2;
										while (System.IO.File.Exists(file + LB + copyNumber + RB + ext))
										{
											copyNumber++;
										}
										System.IO.File.Move(F[i].File.Path, file + LB + copyNumber + RB + ext);
									}
									else
										System.IO.File.Move(F[i].File.Path, where);
									F[i].File.DirFileCount--;
									FilesProcessed++;
								}
								catch (Exception e)
								{
									Err.Add(e.Message);
								}
								Progress.Progress = i + 1;
							}
						}
						// Move all files to folder ignoring file system
						else
						{
							for (int i = 0; i < FilesCount; i++)
							{
								if (Cancelled) break;
								try
								{
									ext = F[i].File.Ext;
									if (ext != String.Empty) ext = DOT + ext;
									// WhereToMove is not created in this mode, so it must already
									// exist; otherwise every Move throws and each message goes to
									// Err.
									if (System.IO.File.Exists(where = (WhereToMove + Ds + F[i].File.Name)))
									{
										file = WhereToMove + Ds + Paths.GetNameWithoutExt(F[i].File.Name);
										copyNumber = 2;
										while (System.IO.File.Exists(file + LB + copyNumber + RB + ext))
										{
											copyNumber++;
										}
										System.IO.File.Move(F[i].File.Path, file + LB + copyNumber + RB + ext);
									}
									else
										System.IO.File.Move(F[i].File.Path, where);
									// As in the other move modes, FreedSpace is not updated here.
									F[i].File.DirFileCount--;
									FilesProcessed++;
								}
								catch (Exception e)
								{
									Err.Add(e.Message);
								}
								Progress.Progress = i + 1;
							}
						}
					}
					break;
			}
		}
		/// <summary>
		/// Plain delete used when DeleteReadOnly is false: a read-only file fails without a retry,
		/// and its exception message is kept in Err.
		/// </summary>
		private bool DeleteFile(string file)
		{
			try
			{
				if (System.IO.File.Exists(file))
				{
					System.IO.File.Delete(file);
					return true;
				}
				else Err.Add(Trans.Get("File missing:") + ' ' + file);
			}
			catch (Exception e)
			{
				Err.Add(e.Message);
			}
			return false;
		}
	}
}
