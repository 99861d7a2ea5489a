/*
 * Builds an in-memory translation table. Every source entry in "en.dat" supplies an ID and its
 * English text, and entries from the chosen ".lang" file fill in translations by matching ID. Get
 * looks up a string by its exact English text or by ID, returning the translation when one is
 * present and the input otherwise. The Set overloads apply the same lookup to Windows Forms
 * controls, combo box items and menu items, walking forms and drop-down menus. Every lookup is a
 * linear scan over Texts. Until Init completes, nothing changes, because Translate stays false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using PELRIMEX.Hash;
using static PELRIMEX.Interface.RTBox;
using static PELRIMEX.IO.Try;

namespace PELRIMEX.Translate
{
	public static class Trans
	{
	#region Fields

		private static string		SourceFile,
									TranslationFile;

		/// <summary>
		/// Entries carry ID and From from the source file, and To from the translation file.
		/// </summary>
		private static List<Text>	Texts;
		private static bool			Translate;  //The default (eng) text doesn't need translation!
		/// <summary>
		/// Loops run to this count rather than to Texts.Count.
		/// </summary>
		private static int			TextsCount;


	#endregion


	#region Methods

		public static bool Init( string path, string langFileNameNoExt, bool silent = false )
		{
			// Cleared first, so a failed or skipped Init leaves text untranslated.
			Translate		= false;    //Reset

			// Returns true with Translate still false, which callers can treat as success.
			if(  Str.IsEmpty( langFileNameNoExt ) )  //The default text doesn't need any translation
				return true;    //Still fine

			SourceFile		= path + "en.dat";
			TranslationFile	= path + langFileNameNoExt + ".lang";

			// If either file is missing, Init returns false and keeps any Texts loaded earlier.
			if( File.Exists( SourceFile ) && File.Exists( TranslationFile ) )   //Source must already exist!
			{
				Texts   = new List<Text>();
				TextsCount = 0;

			// When FileIsEmpty accepts the value BR outputs, Init returns false with Translate
			// still false.
			using( BinaryReader br = BR( SourceFile, out int x, 0u, silent ) )
			{   if( FileIsEmpty( x ) )                            //Skip, because there isn't any text yet
					return false;

				// Only format 0 is parsed. Any other value skips the body and leaves no texts, yet
				// Translate still becomes true.
				if( x == 0 )    //Zero bucause we have to support backwards compatibility!
				{
				    // The loop reads sections until the position reaches the stream length.
				    long	basePos     = br.BaseStream.Length;

					int		lengthLength,
							count;

				    // Header layout: a code page, then three fields, each a length byte n followed
				    // by n+1 bytes, then a flag that sets the width of IDs and section numbers.
				    Encoding encoding	= Encoding.GetEncoding( br.ReadInt32() );    //This will always come in ANSI

								br.ReadBytes( br.ReadByte() + 1 );   //Version
								br.ReadBytes( br.ReadByte() + 1 );   //Platform
								br.ReadBytes( br.ReadByte() + 1 );   //Application

				    bool  _32bit =	br.ReadBoolean();

					// A value after the flag, read only to skip it.
					if( _32bit )	br.ReadInt32();
					else			br.ReadInt16();

				    while( br.BaseStream.Position <  basePos )
				    {   if         ( _32bit )	br.ReadInt32();     //Section
					    else						br.ReadInt16();

			  // Each section holds a number, a name with a length byte n followed by n+1 bytes,
			  // and then an entry count byte, so a section holds at most 255 entries.
			  lengthLength  =	   br.ReadByte();

                              br.ReadBytes( lengthLength + 1 );

			  count			=	   br.ReadByte();
						for( int i = 0; i < count; i++ )
						{Text t =	  new Text()			  {   ID =
		_32bit ? br.ReadInt32()
			   : br.ReadInt16(),
													          From =
	encoding.GetString( br.ReadBytes( ( lengthLength = br.ReadByte() ) == 0 ? br.ReadUInt16() + 1
																		  : lengthLength ) ) };
						// A negative ID means a 32-bit checksum follows the text. The source file
						// skips it and stores the ID made positive.
						if( t.ID < 0 )    //Bit !32
						{   t.ID *= -1;
                            br.ReadUInt32(); }
						Texts.Add( t ); }
					}

					    // Set once all source entries are read.
					    TextsCount = Texts.Count; }}

			using( BinaryReader br = BR( TranslationFile, out int x, 0u, silent ) )
			{   if( FileIsEmpty( x ) )
					return false;

				if( x == 0 )    //Zero bucause we have to support backwards compatibility!
				{
				    long	basePos     = br.BaseStream.Length;

					int		textID,
							lengthLength,
							count;

				    Encoding encoding	= Encoding.GetEncoding( br.ReadInt32() );    //This will always come in ANSI;
								br.ReadBytes( br.ReadByte() + 1 );   //Version
								br.ReadBytes( br.ReadByte() + 1 );   //Platform
								br.ReadBytes( br.ReadByte() + 1 );   //Application

				    bool  _32bit =	br.ReadBoolean();

					if( _32bit )	br.ReadInt32();
					else			br.ReadInt16();

					string	to;
				    while( br.BaseStream.Position <  basePos )
				    {   if         ( _32bit )	br.ReadInt32();     //Section
					    else						br.ReadInt16();

			  lengthLength  =	   br.ReadByte();
                              br.ReadBytes( lengthLength + 1 );

			  count			=	   br.ReadByte();
						for( int i = 0; i < count; i++ )
						{                    textID =
		_32bit ? br.ReadInt32()
			   : br.ReadInt16();
												 to	=
	encoding.GetString( br.ReadBytes( ( lengthLength = br.ReadByte() ) == 0 ? br.ReadUInt16() + 1
																			  : lengthLength ) );

						// Here the checksum is compared with the CRC-32C of the re-encoded text,
						// and a mismatching entry is dropped.
						if( textID < 0 )    //Bit !32
						{  if( br.ReadUInt32() != Crc32C.Get( encoding.GetBytes( to ) ) )
							   continue;

						textID *= -1; }

						// Only the first source entry with this ID receives the translation. IDs
						// that are missing from the source are ignored.
						for( int j = 0; j < TextsCount; j++ )
						{
							if( Texts[j].ID == textID )
							{
								Texts[j].To = to;
								break;
							}
						}
					} } }}

				// Reached after both files were opened and neither was empty.
				Translate = true;
			}

			return	Translate;
		}
	
	//------------------
	// Language file
	//------------------

		public static string Get( string text )
		{
			if( Translate )
				for( int i = 0; i < TextsCount; i++ )
				{
					// The first exact match wins. An empty translation keeps the English text.
					if( Texts[i].From == text )
					{
						if( Texts[i].To.Length > 0 )
							text = Texts[i].To;

						break;
					}
				}

			return  text;
		}

		public static string[] GetTexts( params string[] texts )
		{
			// Returns the same array when not translating, and a new array otherwise.
			if( Translate )
			{	var	 retVal = new List<string>();
				for( int i = 0, n = texts.Length; i < n; i++ )
					 retVal.Add( Get( texts[i] ) );
				return retVal.ToArray(); }
			return texts;
		}

		public static string Get( string text, params string[] translate )
		{
			// Each fragment is replaced everywhere it occurs in text, in the order given, so a
			// later fragment works on text already partly replaced.
			if( Translate )
			foreach( string inter in translate )
				for( int i = 0; i < TextsCount; i++ )
					if( Texts[i].From == inter )
					{
						if( Texts[i].To.Length > 0 )
							text = text.Replace( inter, Texts[i].To );
						break;
					}

			return text;
		}

		public static string Get( string text, int id )
		{
			// The first entry with this ID decides, falling back to the text argument.
			if( Translate )
				for( int i = 0; i < TextsCount; i++ )
					if( Texts[i].ID == id )
					{
						if( Texts[i].To.Length > 0 )
							return Texts[i].To;
						break;
					}

			return	text;
		}


	//-----------------------------
	// Non-language file - control
	//-----------------------------

		private static void Set( Control.ControlCollection controls )
		{             
			// Covers only the direct controls in the collection, not their children.
			foreach( Control item in controls )	Set( item );
		}

		public static void Set( Button b )
		{
			if( Translate && !Str.IsEmpty( b.Text ) )
				for( int i = 0; i < TextsCount; i++ )
					if( Texts[i].From == b.Text )
					{
						if( Texts[i].To.Length > 0 )
							b.Text = Texts[i].To;
						return;
					}
		}

		public static void Set( ToolStripMenuItem b )
		{
			if( Translate && Str.NotEmpty( b.Text ) )
				for( int i = 0; i < TextsCount; i++ )
					if( Texts[i].From == b.Text )
					{
						if( Texts[i].To.Length > 0 )
							b.Text = Texts[i].To;
						return;
					}
		}

		/// <summary>
		/// Any control passed as Control comes here, buttons included. A ComboBox also has its
		/// string items translated.
		/// </summary>
		public static void Set( Control c )
		{
			if( Translate )
			{
			if( Str.NotEmpty( c.Text ) )
			for(int i = 0; i < TextsCount; i++ )
				if( Texts[i].From == c.Text )
				{
					if( Texts[i].To.Length > 0 )
						c.Text = Texts[i].To;
					break;
				}

		if( c is ComboBox )
			Set( c as ComboBox );
			}
		}

		public static void Set( params Control[] controls )
		{
			if( Translate )
				foreach( Control item in controls )
					Set( item );
		}

		private static void Set( ComboBox c )
		{
			if( Translate )
			{
		// Only string items are replaced. Items of other types stay as they are.
		int i = c.Items.Count ;
			if( i > 0 )
				for( int j = 0; j < i; j++ )
					if( c.Items[j] is string )
						c.Items[j] = Get  ( c.Items[j] as string ); }
		}

		public static void Set( Form c )
		{
			if( Translate )
			{
				// Translates the form title, then each direct control and its direct children, two
				// levels deep.
				Set( c as Control );
				
			int i = c.Controls .Count;
			if( i > 0 )
				 for( int j = 0; j < i; j++ )
				 {
					Set( c.Controls[j] );
				if( c.Controls[j].HasChildren )
					Set( c.Controls[j].Controls );
				 }
			}
		}

		public static void Set( Control c, params string[] translate )
		{
			if( Translate && Str.NotEmpty( c.Text ) )
			{
				// For a RichTextBox the text comes from GetText. The result is written back even
				// if no fragment matched.
				string text  = c is RichTextBox
							 ? GetText( c as RichTextBox ) : c.Text;
				foreach( string inter in translate )
					for( int j = 0; j < TextsCount; j++ )
						if( Texts[j].From == inter )
						{
							if( Texts[j].To.Length > 0 )
								text = text.Replace( inter, Texts[j].To );
							break;
						}
				c.Text = text;
			}
		}

		//By ID
		public static void Set( Control c, int id )
		{
			if( Translate )
				for( int i = 0; i < TextsCount; i++ )
					if( Texts[i].ID == id )
					{
						if( Texts[i].To.Length > 0 )
							c.Text = Texts[i].To;
						return; }
		}

		public static void Set( RichTextBox c )
		{
			if( Translate && Str.NotEmpty( c.Text ) )
			{    
			string text	= GetText( c ) ;
				for( int i = 0; i < TextsCount; i++ )
					if( Texts[i].From == text )
					{
						if(  Texts[i].To.Length > 0 )
							c.Text = Texts[i].To;
						return;
					}
			}
		}

		private static void Set( ToolStripItem c )
		{
			// Has no Translate check of its own; its callers make that check.
			if( Str.NotEmpty( c.Text ) )
				for( int i = 0; i < TextsCount; i++ )
					if( Texts[i].From == c.Text )
					{
						if(Texts[i].To.Length > 0)
							c.Text = Texts[i].To;
						return;
					}
		}

		private static void SetRecursive( ToolStripItem c )
		{
			// Walks menu items depth first. Any other item kind is skipped together with
			// everything under it.
			if( c is ToolStripMenuItem )
			{
				Set							  ( c );

			ToolStripMenuItem i = c as ToolStripMenuItem;
			int			 length = i.DropDownItems.Count ;
			if( length > 0 )
				for(int j = 0; j < length; j++ )
					SetRecursive( i.DropDownItems[j] );
			}
		}

		public static void Set( bool recursive, params ToolStripItem[] items )
		{
			// Without recursion, only top-level menu items are translated, not their drop-downs.
			if( Translate )
				foreach( ToolStripItem i in items )
					if( recursive )
						SetRecursive( i );
					else
						if( i is ToolStripMenuItem )
							Set( i );
		}

		public static void Set( bool recursive, params MenuStrip[] menus )
		{
			if( Translate )
				foreach( MenuStrip menu  in menus )
				{
			int length	= menu.Items.Count ;

			if( length > 0 )
				for( int j = 0; j < length; j++ )
					if( recursive )
						SetRecursive( menu.Items[j] );
					else
						if( menu.Items[j] is ToolStripMenuItem )
							Set		( menu.Items[j] ); }
		}

		public static void Set( bool recursive, params ContextMenuStrip[] menus )
		{
			if( Translate )
				foreach( ContextMenuStrip menu in menus )
				{
			int length	= menu.Items.Count ;
			if( length > 0 )
				for( int j = 0; j < length; j++ )
					if( recursive )
						SetRecursive( menu.Items[j] );
					else
						if( menu.Items[j] is ToolStripMenuItem )
							Set		( menu.Items[j] ); }
		}
		//Pure
		private static void SetWithoutTypeCheck( ToolStripItem c, string text )
		{
			// When no entry matches, text itself is assigned, so the given English string is
			// shown.
			if( Translate )
				for( int i = 0; i < TextsCount; i++ )
					if( Texts[i].From == text )
					{
						if( Texts[i].To.Length > 0 )
							c.Text = Texts[i].To;
						return; }

	    c.Text							  = text;
		}

		//Text given manually
		public static void Set( ToolStripItem c, string text )
		{
			// Separators keep their empty text.
			if( c is ToolStripSeparator )
				return;

			if( Translate )
				for( int i = 0; i < TextsCount; i++ )
					if( Texts[i].From == text )
					{
						if( Texts[i].To.Length > 0 )
							c.Text = Texts[i].To;
						return; }

			c.Text							  = text;
		}

		public static void Set( ToolStripItem c, params string[] texts )
		{
			// Only child menu items use up entries of texts, in order, so texts needs at least as
			// many entries as there are such children.
			if( c is ToolStripMenuItem )
			{
		ToolStripMenuItem i  = c as ToolStripMenuItem;
			int			 length = i.DropDownItems.Count,
						 j		= 0;
			if( length > 0 )
				for( int k = 0; k < length; k++ )
					if( i.DropDownItems[k] is ToolStripMenuItem )
			 SetWithoutTypeCheck( i.DropDownItems[k], texts[j++] );
			}
		}

		public static void Set( MenuStrip c, params string[] texts )
		{    
			// Entries of texts map by position to Items, separators included. An empty entry
			// leaves that item unchanged, and texts must not be longer than Items.
			int length = texts.Length;
			if( length > 0 )
				for( int i = 0; i < length; i++ )
					if( Str.NotEmpty( texts[i] ) )
						SetWithoutTypeCheck( c.Items[i], texts[i] );
		}

		public static void Set( ContextMenuStrip c, params string[] texts )
		{    
		// Like the drop-down overload, only menu items use up entries of texts.
		int length	= c.Items.Count,
			j		= 0;
			if( length > 0 )
				for( int i = 0; i < length; i++ )
					if( c.Items[i] is ToolStripMenuItem )
						SetWithoutTypeCheck( c.Items[i], texts[j++] );
		}

	#endregion
	}

}
