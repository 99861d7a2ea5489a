/*
 * Processes and instances signal each other by creating files under Sett.SettPathGlobal, and
 * receivers recognise them by matching the relative name in a file-system event against the name
 * GetName builds. Senders either create an empty file or write text for the receiver to read back.
 * Each name a receiver accepts goes into ActivePelriMex, so repeated events for the same file are
 * reported only once. A 500 ms Forms timer, restarted by every check through CanFire, clears that
 * list once checks stop arriving. Init must run before any other member. Pause and Resume only
 * flip Enabled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using PELRIMEX.Interface;
using PELRIMEX.IO;
using PELRIMEX.Translate;

namespace PELRIMEX
{
	public static class IPC
	{
	#region Fields

		/// <summary>
		/// Lock object guarding ActivePelriMex, which the receiver methods and the timer tick both
		/// read and change.
		/// </summary>
		private static readonly object		Obj = new object();
		/// <summary>
		/// Relative event names already accepted since the last tick. While a name is in here,
		/// every receiver method returns false for it, so one file change triggers one handler even
		/// if several events arrive.
		/// </summary>
		private static List<string>			ActivePelriMex;

		/// <summary>
		/// A Windows Forms timer, so its Tick runs on the thread that pumps the message loop.
		/// </summary>
		private static Timer				TimerIPC;

	    /// <summary>
	    /// Public and writable, not only through Pause and Resume. While it is false, every
	    /// receiver method returns false without touching the list or the timer.
	    /// </summary>
	    public static      bool             Enabled  = false;

	#endregion


	#region Methods

		/// <summary>
		/// The list and the timer are null until this runs, so every other member depends on it. It
		/// always returns true.
		/// </summary>
		internal static bool Init()
		{
			ActivePelriMex			= new List<string>();
			TimerIPC			= new Timer { Interval = 500 };
			TimerIPC.Tick	   += new EventHandler( TimerIPC_Tick );

			return Enabled		= true;
		}

		/// <summary>
		/// Toggling a running Forms timer off and on restarts its countdown, so the list is cleared
		/// 500 ms after the latest check, not the first. Example: checks at 0, 300 and 600 ms mean
		/// the list is cleared at about 1100 ms. Returns false only while paused.
		/// </summary>
		private static bool CanFire()
		{
			if( !Enabled )
				return false;

			if( TimerIPC.Enabled )
				{ TimerIPC.Enabled		= false;
				  TimerIPC.Enabled		= true; }
			else
				  TimerIPC.Enabled		= true;

			return true;
		}

		public static void Pause()
		{
			// Does not stop the timer, so a tick already pending still clears the list.
			Enabled	= false;
		}

		public static void Resume()
		{
			Enabled	= true;
		}


	//--------------
	// Get path
	//--------------

		internal static string GetFile( string id, string extWithoutDot, bool global = false )
		{
			// Prefixes the relative name with SettPathGlobal. Example: id "Start", not global,
			// gives SettPathGlobal + "IPC" + Str.DS + "Start" + Str.US + Sett.UserID + ".dat".
			return Sett.SettPathGlobal + GetName( id, extWithoutDot, global );
		}

		internal static string GetFile( string id, bool global = false )
		{
			return GetFile( id, "dat", global );
		}


	//--------------
	// Get name
	//--------------

		internal static string GetName( string id, string extWithoutDot, bool global = false )
		{
			     // An id that starts with Str.DS is taken as a relative path, and the user suffix
			     // is never added, even when global is false. An id containing Str.DS keeps its
			     // own folder. Any other id goes into the "IPC" folder. Global names leave out
			     // Str.US + Sett.UserID, so every user's instance watches the same file.
			     if( id.StartsWith( Str.DS ) )
				//Path given instead of an id
				return Str.Join( id.Substring( 1 ),	".", extWithoutDot );

			else if( id.Contains( Str.DS ) )
				//It's a new file name structure, because it contains the DS, for example: "Hermes/1"
				return Str.Join( id,				global ? ( "." + extWithoutDot ) : Str.Join( Str.US, Sett.UserID, ".", extWithoutDot ) );

			else
				return Str.Join( "IPC", Str.DS, id,	global ? ( "." + extWithoutDot ) : Str.Join( Str.US, Sett.UserID, ".", extWithoutDot ) );
		}

		internal static string GetName( string id, bool global = false )
		{
			return GetName( id, "dat", global );
		}

	//--------------
	// Try get name
	//--------------

		internal static bool GetName( string id, string extWithoutDot, out string name, bool global = false )
		{
			// Try-style form, so the Is overloads can produce the name and test it inside a single
			// condition.
			return Str.NotEmpty  ( name = GetName( id, extWithoutDot, global ) );
		}

		internal static bool GetName( string id, out string name, bool global = false )
		{
			return Str.NotEmpty  ( name = GetName( id, "dat", global ) );
		}


	//--------------
	// Send ID
	//--------------

		public static bool Send( string id, string failureMessage )
		{
		// Without NTFS, nothing is created and only failureMessage is shown, if one is given. Any
		// exception is reported together with failureMessage, and false is returned.
		try {
			if( Sett.RunsOnNTFS() )
			{
			if( Sett.RunsElsewhere )
				return UI.SayAppRunsElsewhere();

			string path = GetFile( id );
			string dir	= Paths.GetDir( path );

			// File.Create throws if the folder is missing, so the folder is created first.
			if( !Directory.Exists( dir ) )
				   Directory.CreateDirectory( dir );

			// The handle is disposed at once, leaving an empty file whose creation is the signal.
			// An existing file is truncated.
			using( File.Create( path ) )
				return true; }

			//Just report NTFS/Sett error, if need...            
			if( Str.NotEmpty  ( failureMessage ) )
				UI.Say( failureMessage );
			}
		catch( Exception ex ) { UI.Say( ex, failureMessage ); }
			return false;
		}

		public static bool SendAppRuns()
		{
			// Per-user "Start" signal, with a translated message shown on failure.
			return Send(  "Start",
						  Trans.Get(  "Another instance is already running.") );
		}

		/// <summary>
		/// Same steps as Send(id, failureMessage), but with the shared global name.
		/// </summary>
		public static bool SendGlobal( string id, string failureMessage )
		{
		try {
			if( Sett.RunsOnNTFS() )
			{
			if( Sett.RunsElsewhere )
				return UI.SayAppRunsElsewhere();

			string path = GetFile( id, true );
			string dir	= Paths.GetDir( path );

			if( !Directory.Exists( dir ) )
				   Directory.CreateDirectory( dir );

			using( File.Create( path ) )
				return true; }

			//Just report NTFS/Sett error, if need...
			if( Str.NotEmpty  ( failureMessage ) )
				UI.Say( failureMessage );
			}
		catch( Exception ex ) { UI.Say( ex, failureMessage ); }
			return false;
		}

		public static bool Send( string id, bool silent = false )
		{
			// Same checks as the message overloads, but writing goes to Files.Write. There is no
			// exception handler here, and silent is passed on to every call.
			if( Sett.RunsOnNTFS( silent ) )
			{
			if( Sett.RunsElsewhere )
				return UI.SayAppRunsElsewhere( silent );

				return Files.Write( GetFile( id ), silent );
			}

			return false;
		}

		public static bool SendGlobal( string id, bool silent = false )
		{
			if( Sett.RunsOnNTFS( silent ) )
			{
			if( Sett.RunsElsewhere )
				return UI.SayAppRunsElsewhere( silent );

				return Files.Write( GetFile( id, true ), silent );
			}

			return false;
		}

		public static bool SendText( string id, string text, bool silent = false )
		{
			// The text becomes the file content, which the text-returning Is, Are and Any
			// overloads read back through Files.ReadText.
			if( Sett.RunsOnNTFS( silent ) )
			{
			if( Sett.RunsElsewhere )
				return UI.SayAppRunsElsewhere( silent );

				return Files.WriteText( GetFile( id ), text, false, silent );
			}

			return false;
		}

		public static bool SendTextGlobal( string id, string text, bool silent = false )
		{   
			if( Sett.RunsOnNTFS( silent ) )
			{
			if( Sett.RunsElsewhere )
				return UI.SayAppRunsElsewhere( silent );

			return Files.WriteText( GetFile( id, true ), text, false, silent );
			}

			return false;
		}


	//--------------
	// Get ID
	//--------------

	// ID(dirName,id)
		//Without text
		public static bool GetID( FileSystemEventArgs e, out string dirName, out string id, bool global = false )
		{
			     // Both outputs start empty, so every rejecting path leaves them empty.
			     id = Str.Empty;
			dirName = Str.Empty;

		lock( Obj )
			if( CanFire() )
			{
				string name = e.Name;
				int	   last;
				// Everything before the first Str.DS is the folder part. Example: "Hermes" +
				// Str.DS + "1" + Str.US + Sett.UserID + ".dat" gives dirName "Hermes", and the
				// suffix search below gives id "1".
				if( ( last = name.IndexOf( Str.DS ) ) > -1 )
				{
			    dirName = name.Substring( 0, last );
					name = name.Substring( last + 1 );
				}
				// A per-user name must carry this user's suffix, so files of other users are
				// rejected. CanFire has already restarted the timer even when the name is
				// rejected.
				if( ( last = name.LastIndexOf( global ? "." :
                                                        Str.Join( Str.US, Sett.UserID, "." ) ) ) > -1 )
				{
					id = name.Substring( 0, last );

					// The duplicate key is the whole relative event name, not the id.
					if( !ActivePelriMex.Contains( e.Name ) )
					{   ActivePelriMex.Add    ( e.Name );
						return true; }
				}
			}

			return false;
		}

		//Without text
		public static string GetID( FileSystemEventArgs e, out string dirName, bool global = false )
		{
			     // Same parsing as the overload above, returning the id. Str.Empty means paused,
			     // no match, or already handled.
			     dirName = Str.Empty;
		lock( Obj )
			if( CanFire() )
			{
				string name = e.Name;
				int	   last;
				if( ( last = name.IndexOf( Str.DS ) ) > -1 )
				{
			    dirName = name.Substring( 0, last );
					name = name.Substring( last + 1 );
				}
				if( ( last = name.LastIndexOf( global ? "." :
                                                        Str.Join( Str.US, Sett.UserID, "." ) ) ) > -1 )
				{
					name = name.Substring( 0, last );

					if( !ActivePelriMex.Contains( e.Name ) )
					{   ActivePelriMex.Add	 ( e.Name );

						return name; }
				}
			}

			return Str.Empty;
		}

		//Without text
		public static string GetID( FileSystemEventArgs e, bool global = false )
		{
			return GetID( e, out _, global );
		}



	//--------------
	// Skip file
	//--------------

		public static void SkipFile( string path )
		{
			// Strips SettPathGlobal so the path takes the same relative form as event names. A
			// later event for that file is then ignored until the next tick clears the list.
			// Nothing is added while paused.
			lock( Obj )
			if( CanFire() )
			    ActivePelriMex.Add( Str.Remove( path, Sett.SettPathGlobal ) );
		}


	//--------------
	// Is ID
	//--------------

		// Without text
		public static bool Is( FileSystemEventArgs e, string id, string extWithoutDot, bool global = false )
		{
			lock( Obj )
			{
			// CanFire runs first, so even a non-matching event restarts the timer. The duplicate
			// check uses the built name, which equals e.Name once Str.Equal accepts the pair.
			if( CanFire() && GetName( id, extWithoutDot, out string ipcName, global )
						  && Str.Equal( e.Name, ipcName, false ) && !ActivePelriMex.Contains( ipcName ) )
			{
				ActivePelriMex.Add( ipcName );
			return true; }
			}

			return false;
		}

		// Without text
		public static bool Is( FileSystemEventArgs e, string id, bool global = false )
		{
			lock( Obj )
			{
			if( CanFire() && GetName( id, out string ipcName, global )
						  && Str.Equal( e.Name, ipcName, false ) && !ActivePelriMex.Contains( ipcName ) )
			{
				ActivePelriMex.Add( ipcName );
			return true; }
			}

			return false;
		}

		// With text
		public static bool Is( FileSystemEventArgs e, string id, string extWithoutDot, out string text, out bool success,
															bool global = false, bool silent = false )
		{
			// Returns true as soon as the name matches, even if reading fails, so callers must
			// check success for the text. When nothing matches, text is empty and success is
			// false.
			lock( Obj )
			{
			if( CanFire() && GetName( id, extWithoutDot, out string ipcName, global )
						  && Str.Equal( e.Name, ipcName, false ) && !ActivePelriMex.Contains( ipcName ) )
			{
				ActivePelriMex.Add( ipcName );
				  success = Files.ReadText( e.FullPath, out text, silent );
				return	true; }
			}

			text = Str.Empty;
			return success	= false;
		}

		// Text, without checking
		public static bool Is( FileSystemEventArgs e, string id, string extWithoutDot, out string text,
															bool global = false, bool silent = false )
		{
			// Drops the read result, so true may come with whatever text a failed read leaves.
			return Is( e, id, extWithoutDot, out text, out _, global, silent );
		}

		// With text
		public static bool Is( FileSystemEventArgs e, string id, out string text, out bool success,
															bool global = false, bool silent = false )
		{
			lock( Obj )
			{
			if( CanFire() && GetName( id, out string ipcName, global )
						  && Str.Equal( e.Name, ipcName, false ) && !ActivePelriMex.Contains( ipcName ) )
			{
				ActivePelriMex.Add( ipcName );
				  success = Files.ReadText( e.FullPath, out text, silent );
				return	true; }
			}

			text = Str.Empty;
			return success	= false;
		}

		// Without checking
		public static bool Is( FileSystemEventArgs e, string id, out string text,
															bool global = false, bool silent = false )
		{
			// Same as the overload above, with success discarded.
			return Is( e, id, out text, out bool success, global, silent );
		}


	//--------------
	// Are ID(s)
	//--------------

		// No text
		public static bool Are( FileSystemEventArgs e, params string[] ipcPelriMex )
		{
			// The first id that matches wins, so one event is accepted under at most one id. Each
			// attempt calls CanFire again. An empty list returns false.
			for( int i = 0, n = ipcPelriMex.Length; i < n; i++ )
				if( Is( e, ipcPelriMex[i] ) )
					return true;

			return false;
		}

		// Out text
		public static bool Are( FileSystemEventArgs e, out string text, bool silent, params string[] ipcPelriMex )
		{
			return Are( e, out text, out _, silent, ipcPelriMex );
		}

		public static bool Are( FileSystemEventArgs e, out string text, out bool success, bool silent,
																			   params string[] ipcPelriMex )
		{
			// Always uses the per-user names, because global is passed as false.
			for( int i = 0, n = ipcPelriMex.Length; i < n; i++ )
				if( Is( e, ipcPelriMex[i], out text, out success, false, silent ) )
					return true;

			text = Str.Empty;
			return success = false;
		}

		// Global IPC

		// No text
		public static bool AreGlobal( FileSystemEventArgs e, params string[] ipcPelriMex )
		{
			for( int i = 0, n = ipcPelriMex.Length; i < n; i++ )
				if( Is( e, ipcPelriMex[i], true ) )
					return true;

			return false;
		}

		// Out text
        public static bool AreGlobal( FileSystemEventArgs e, out string text, bool silent, params string[] ipcPelriMex )
		{
			// Uses the overload without success, so a failed read still returns true.
			for( int i = 0, n = ipcPelriMex.Length; i < n; i++ )
				if( Is( e, ipcPelriMex[i], out text, true, silent ) )
					return true;

			text = Str.Empty;
			return false;
		}


	//--------------
	// IPC - Any
	//--------------

		// No text
		public static bool Any( FileSystemEventArgs e, string dir,
			                       out string fileNameWithoutExt, string extWithoutDot )
		{
		// Accepts any file inside folder dir with the given extension. Here the duplicate check
		// comes before the name test.
		lock( Obj )
			if( CanFire() && !ActivePelriMex.Contains( e.Name ) &&
							  Str.StartsAndEndsWith( e.Name, dir + Str.DS,"." + extWithoutDot ) )
			{
				     ActivePelriMex.Add		  ( e.Name );
				fileNameWithoutExt  = Paths.GetNameWithoutExt( e.Name );
				return	true;
			}

			fileNameWithoutExt = Str.Empty;
			return false;
		}

		// No text, default extension
		public static bool Any( FileSystemEventArgs e, string dir, out string fileNameWithoutExt )
		{
			return Any( e, dir, out fileNameWithoutExt, "txt" );
		}

		// Out text
		public static bool Any( FileSystemEventArgs e, string dir, out string fileNameWithoutExt,
			                    out string text, out bool success, bool silent = false )
		{
			// Always matches ".txt". Unlike Is, it returns the read result, so a match whose read
			// fails gives false, and its name stays marked as handled.
			bool r;
		lock( Obj )
			if( CanFire() && !ActivePelriMex.Contains( e.Name ) &&
							  Str.StartsAndEndsWith( e.Name, dir + Str.DS, ".txt" ) )
			{
			    ActivePelriMex.Add		 ( e.Name );
		    fileNameWithoutExt = Paths.GetNameWithoutExt( e.Name );
				success = r = Files.ReadText( e.FullPath, out text, silent );
			    return	r; }

			text			   =
		    fileNameWithoutExt = Str.Empty;
			return success	   = false;
		}

		// Out text, default extension
		public static bool Any( FileSystemEventArgs e, string dir, out string fileNameWithoutExt,
															out string text, bool silent = false )
		{
			return Any( e, dir, out fileNameWithoutExt, out text, out _, silent );
		}

	#endregion


	#region TimerIPC

		private static void TimerIPC_Tick( object sender, EventArgs e )
		{
			// Stopping the timer makes each quiet period clear the list once. Clearing under the
			// lock lets the same names be accepted again.
			TimerIPC.Enabled = false;
			lock( Obj )
				 ActivePelriMex.Clear();
		}

	#endregion
	}
}
