/*
 * Holds process-wide state for start-up, the folder layout, the license, saved UI settings, system
 * event hooks and a background update check. Run must come first: it takes the start lock, decides
 * whether the app runs from a store package, sets AppPath and every data and settings path, then
 * invokes the run or no callback and unhooks events when it returns. Set loads the resource
 * manager, rechecks the license, handles the first run of a new version, starts the IPC file
 * watcher and loads UI settings. Licensed reads the key file lazily and caches the result.
 * CheckForUpdates downloads files on its own thread and relaunches a temporary copy with "update",
 * which Run's update path uses to replace the installed files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using PELRIMEX.API;
using PELRIMEX.IO;
using PELRIMEX.Translate;
using static PELRIMEX.Str;
using static PELRIMEX.Threads.Th;
using static PELRIMEX.IO.Try;
using static PELRIMEX.Interface.UI;
using UI = PELRIMEX.Interface.UI;

namespace PELRIMEX
{
   public static class Sett
   {
      // Set by app
      public static string
         AppID { get; private set; } = Application.ProductName;
      /// <summary>
      /// Set in Set to the handle of UI.EmptyForm, and only when the IPC watcher starts.
      /// </summary>
      internal static IntPtr
         FsWatcherHandle;
      /// <summary>
      /// SettDirWasMissing keeps its default of true unless Set finds a new app version.
      /// MultiUserMode and PerUserData are decided in Run from marker files in AppPath.
      /// </summary>
      public static bool
         SettDirWasMissing = true,
         MultiUserMode = false,
         PerUserData = false;
      /// <summary>
      /// Replaced by the first line of UpdateServer.txt in AppPath when that file exists.
      /// CheckForUpdates appends "update/" to it directly, so the value needs a trailing separator.
      /// </summary>
      public static string
         UpdateServer = "https://update-server.example/";
      /// <summary>
      /// Used only by GetDataPath when it seeds a new per-user data copy, so entries must be added
      /// before Run. Entries that start with DS are relative to the copy's Settings folder; the
      /// others are relative to the copy itself.
      /// </summary>
      public static List<string>
         RemoveFromNewUsers = new List<string>();
      /// <summary>
      /// Lock named after the start lock ID plus a hash of AppPath, so each install folder gets its
      /// own lock; RunsElsewhere reads it.
      /// </summary>
      internal static Threads.AppLock
         LockStartPath;

      // Set internally
      internal static ResourceManager
         ResMan;
      /// <summary>
      /// Stays Empty until Run computes it; ReportCrash passes it to Paths.TryDir with the desktop
      /// as the other choice.
      /// </summary>
      public static string // Settings
         DataPath { get; private set; } = Empty;
      public static string
         DataPathGlobal { get; private set; }
      public static string
         SettPath { get; private set; }
      public static string
         SettPathGlobal { get; private set; }
      public static string
         LangsPath { get; private set; }
      public static string
         ThemesPath { get; private set; }
      public static string
         FormsPath { get; private set; }
      /// <summary>
      /// Both are stored in UI.dat by WriteSettings and restored through UI.Update by ReadSettings.
      /// </summary>
      public static string
         Lang = Empty,
         Theme = Empty;
      public static Font
         Font = SystemFonts.MessageBoxFont;
      public static Icon
         AppIcon = SystemIcons.Application;
      /// <summary>
      /// Null and false both make ReadSettings skip loading UI.dat.
      /// </summary>
      public static bool?
         UseThemes { get; private set; } = false;
      /// <summary>
      /// UserID joins user and machine names, for example "ann-PC1", and names the per-user data
      /// folder "Data (ann-PC1)".
      /// </summary>
      public static readonly string
         UserID = Environment.UserName + "-" + Environment.MachineName,
         Product = Application.ProductName,
         SupportEmail = "support@example.com";
      /// <summary>
      /// Configured and enabled only in Set, when an IPC handler is given and the app drive is
      /// NTFS.
      /// </summary>
      public static readonly FileSystemWatcher
         FsWatcher = new FileSystemWatcher();
      /// <summary>
      /// Folder under the global settings path that holds per-drive marker files; ReadLicense uses
      /// it only if the folder already exists.
      /// </summary>
      private static string
         LDsPath = Empty;

      // License
      public static string
         LicenseUpdateError = Empty,
         LicenseArgs = Empty;
      public static string
         LicenseClient { get; private set; } = Empty;
      /// <summary>
      /// Builds the license description from the cached key fields; reading Licensed here may
      /// trigger the first key read.
      /// </summary>
      public static string
         License { get
         {
            if (Licensed)
            {
               // Store packages get a fixed perpetual text. Other licensed copies get a trial or
               // perpetual line with screen count, then the holder line.
               StringBuilder
                  sb = new StringBuilder();

               if (IsStoreApp)
                  sb.Append(Trans.Get("Perpetual single user commercial license."));
               else
               {
                  if (LicenseExpires)
                  {
                     Sb_Trial("Temporary commercial license for", sb, true);
                  }
                  else
                  {
                     Sb_License("Perpetual commercial license for", sb, true);
                  }

                  sb.Append(Trans.Get("License holder:"));
                  sb.Append(SP);
                  sb.Append(Trans.Get(LicenseClient, "Purchased through:"));
               }

               return sb.ToString();
            }

            return Trans.Get("Non-commercial use license.");
         } }
      /// <summary>
      /// Starts from License and adds translated resource paragraphs. The second paragraph depends
      /// on store, trial or perpetual when licensed. An unlicensed copy with a day count gets the
      /// trial paragraph plus the non-free one, and any other unlicensed copy gets the free
      /// paragraph.
      /// </summary>
      public static string
         EULA { get
         {
            StringBuilder
               sb = new StringBuilder(License);

            sb.Append(NLLL);
            sb.Append(">>> ");
            sb.Append(Trans.Get(Properties.Resources._1Eula));
            sb.Append(SP);

            if (Licensed)
            {
               if (IsStoreApp)
                  sb.Append(Trans.Get(Properties.Resources._2Msix));
               else if (LicenseExpires)
                  Sb_Trial(Properties.Resources._2Trial, sb, false);
               else
                  Sb_License(Properties.Resources._2Paid, sb, false);

               sb.Append(SP);
               sb.Append(Trans.Get(Properties.Resources._3NonFree));
            }
            else if (LicenseExpires)
            {
               Sb_Trial(Properties.Resources._2Trial, sb, false);
               sb.Append(SP);
               sb.Append(Trans.Get(Properties.Resources._3NonFree));
            }
            else
               sb.Append(Trans.Get(Properties.Resources._2Free));

            sb.Append(SP);
            sb.Append(Trans.Get(Properties.Resources._4ALL));

            // The closing free paragraph is added only when there is neither a license nor a
            // day-limited key.
            if (!(Licensed || LicenseExpires))
            {
               sb.Append(SP);
               sb.Append(Trans.Get(Properties.Resources._5Free));
            }

            return sb.ToString();
         } }
      public static string
         StopUpdateMessage = Empty;

      // Env
      private static bool
         SetRunsWithAdminRights = true,
         SetRunsOnFixedDrive = true,
         SetRunsOnNTFS = true;
      private static bool
         _RunsWithAdminRights = false,
         _RunsOnFixedDrive = false,
         _RunsOnNTFS = false;

      /// <summary>
      /// Writes font family name, size in points, style as a byte, Lang and Theme to UI.dat as
      /// version 0 without encryption. ReadSettings reads the fields back in this exact order, so
      /// the two must change together.
      /// </summary>
      internal static bool
         WriteSettings(bool silent = false)
      {
         using (BinaryWriter
            bw = Data.BW)
         {
            return Write(bw, delegate
            {
               bw.Write(Font.FontFamily.Name);
               bw.Write(Font.SizeInPoints);
               bw.Write(Convert.ToByte(Font.Style));
               bw.Write(Lang);
               bw.Write(Theme);
            },
            File("UI.dat", true), 0, silent, 4, "UI", EncryptionType.None);
         }
      }
      internal static bool
         ReadSettings(bool silent = false)
      {
         // With themes off nothing is read and the call counts as a success.
         if (UseThemes == null || UseThemes == false)
            return true;

         BinaryReader
            br;
         int
            version;

         // BR hands back the reader and the stored version. The reader is disposed with a null
         // check because a failed open may leave it null.
         br = BR(
            File("UI.dat", true), out version, 0, silent, "UI");

         try
         {
            // Only version 0 is decoded. Font arguments are read first, then Lang and Theme,
            // matching WriteSettings.
            if (version == 0)
            {
               Interface.UI.Update(
                  Interface.UI.TryGetFont(
                     br.ReadString(), br.ReadSingle(), (FontStyle)br.ReadByte()),
                  br.ReadString(), br.ReadString(), silent);
            }

            return FileHasData(version);
         }
         finally
         {
            br?.Dispose();
         }
      }

      #region Used only before initializing
      public static string
         Exe { get; private set; } = Empty;
      public static string
         AppPath { get; private set; } = Empty;

      /// <summary>
      /// Args[0] is the program path, so index 1 is the first real argument; for "app.exe startup",
      /// GotArg("startup") is true.
      /// </summary>
      public static bool
         GotArg(string arg, int index = 1) =>
            Args.Length > index && Args[index] == arg;
      #endregion Used only before initializing

      #region License
      /// <summary>
      /// True for any key with a day count, whether or not the period has ended; Licensed tells
      /// whether it is still valid.
      /// </summary>
      public static bool
         LicenseExpires => LicenseDays > 0;
      /// <summary>
      /// ReadLicense stores the start one day earlier than the key's time T. With 30 days,
      /// LicenseStart is T minus 1 day and LicenseEnd is T plus 30 days.
      /// </summary>
      public static DateTime
         LicenseEnd => LicenseStart + TimeSpan.FromDays(LicenseDays + 1)
         ;

      #region Permitted users
      public static bool
         Licensed
      {
         get
         {
            // The first read calls UpLicense, which clears SetLicensed, so later reads return the
            // cached _Licensed. Set and the power-resume handler call UpLicense to refresh it.
            return SetLicensed ? UpLicense() : _Licensed;
         }
      }
      private static bool
         SetLicensed = true,
         _Licensed = false;
      /// <summary>
      /// Null means no user restriction; otherwise the current Windows user name must be in the
      /// array.
      /// </summary>
      private static string[]
         LicenseUserNames = null;
      /// <summary>
      /// LicenseScreensCount at int.MaxValue is shown as any number of screens. LicenseClientID
      /// above zero enables the revision field and online key updates.
      /// </summary>
      private static int
         LicenseClientID = 0,
         LicenseRevision = 0,
         LicenseScreensCount = 0,
         LicenseDays = 0;
      private static DateTime
         LicenseStart = DateTime.MinValue;
      #endregion Permitted users

      /// <summary>
      /// With appendLine true the text ends the line, as in License. With false it ends with a
      /// period inside an EULA sentence.
      /// </summary>
      private static void
         Sb_Trial(string text, StringBuilder sb, bool appendLine)
      {
         sb.Append(Trans.Get(text));
         sb.Append(SP);

         if (LicenseScreensCount < int.MaxValue)
         {
            sb.Append(LicenseScreensCount);
            sb.Append(SP);
            sb.Append(Trans.Get("screens including remote use, valid until:"));
         }
         else
            sb.Append(Trans.Get("any number of screens, valid until:"));

         sb.Append(SP);
         sb.Append(LicenseEnd.ToLongDateString());

         if (appendLine)
            sb.AppendLine();
         else
            sb.Append(".");
      }
      private static void
         Sb_License(string text, StringBuilder sb, bool appendLine)
      {
         sb.Append(Trans.Get(text));
         sb.Append(SP);

         if (LicenseScreensCount < int.MaxValue)
         {
            sb.Append(LicenseScreensCount);
            sb.Append(SP);
            sb.Append(Trans.Get("screens including remote use."));
         }
         else
            sb.Append(Trans.Get("any number of screens."));

         if (appendLine)
            sb.AppendLine();
      }
      /// <summary>
      /// Writes a version 1 key. The fields are client ID, then revision only when the ID is
      /// positive, args, days, then the current Time.StartTime only when days is positive, client,
      /// screens, and a short user count followed by names. The file is encrypted as SafeText with
      /// AppID bytes.
      /// </summary>
      public static bool
         WriteLicense(string file, string appID, string client, int clientID = 0, int revision = 0,
         int days = 0, int screens = int.MaxValue, string licenseArgs = "", string[] userNames = null, bool silent = false)
      {
         using (BinaryWriter
            bw = Data.BW)
         {
            return Write(bw, delegate
            {
               bw.Write(clientID);

               if (clientID > 0)
                  bw.Write(revision);

               bw.Write(licenseArgs);

               bw.Write(days);
               if (days > 0)
                  bw.Write(Time.StartTime.ToBinary());

               bw.Write(client);
               bw.Write(screens);

               // Count codes: 0 for no user restriction (null or empty array), -1 when the first
               // name is "?", otherwise the count followed by the names. ReadLicense replaces -1
               // with the first user who reads the key.
               if (userNames == null)
                  bw.Write((short)0);
               else
               {
                  int
                     len = userNames.Length;

                  if (len == 0)
                     bw.Write((short)0);
                  else if (userNames[0] == "?")
                     bw.Write((short)-1);
                  else
                  {
                     bw.Write((short)len);

                     for (int i = 0; i < len; i++)
                        bw.Write(userNames[i]);
                  }
               }
            },
            file, 1, silent, 4, Paths.GetName(file) + appID, EncryptionType.SafeText, ToBytes(appID));
         }
      }
      /// <summary>
      /// Rewrites the current in-memory key as version 1 with the same layout as the public
      /// overload. Names are written as a plain list, so a key bound through the -1 code stays
      /// bound to that user.
      /// </summary>
      private static bool
         WriteLicense(string file, bool silent = false)
      {
         using (BinaryWriter
            bw = Data.BW)
         {
            return Write(bw, delegate
            {
               // The revision is written only for positive client IDs, because ReadLicense reads
               // it under the same condition.
               bw.Write(LicenseClientID);

               if (LicenseClientID > 0)
                  bw.Write(LicenseRevision);

               bw.Write(LicenseArgs);

               bw.Write(LicenseDays);
               if (LicenseDays > 0)
                  bw.Write(LicenseStart.ToBinary());

               bw.Write(LicenseClient);
               bw.Write(LicenseScreensCount);

               if (LicenseUserNames == null)
                  bw.Write((short)0);
               else
               {
                  int
                     len = LicenseUserNames.Length;

                  bw.Write((short)len);

                  for (int i = 0; i < len; i++)
                     bw.Write(LicenseUserNames[i]);
               }
            },
            file, 1, silent, 4, Paths.GetName(file) + AppID, EncryptionType.SafeText, ToBytes(AppID));
         }
      }
      /// <summary>
      /// Returns false on a missing or unreadable key and true otherwise; callers read the result
      /// from _Licensed. Every field read here replaces the static license state, even for a key
      /// that is then rejected.
      /// </summary>
      private static bool
         ReadLicense(string file, bool silent = false)
      {
         string
            delKeyFile = Empty;

         // With no file given, the default is AppPath + Product + ".key". If that is missing, the
         // first .key file in AppPath is used, and after a good read it is rewritten under the
         // default name and deleted.
         if (IsEmpty(file) && (Files.Missing(file = Join(AppPath, Product, ".key"))))
         {
            if (Folders.GetFirstFile(AppPath, ".key", out delKeyFile, silent) &&
               NotEmpty(delKeyFile))
            {
               file = delKeyFile;
            }
            else
               return _Licensed = false;
         }

         BinaryReader
            br;
         int
            bytes;

         br = BR(
            file, out bytes, 1, silent);

         try
         {
            LicenseUpdateError = Empty;

            // Only versions 0 and 1 are accepted. FileExists decides whether another result is
            // reported as an error code or treated as no key.
            if (bytes < 0 ||
               bytes > 1)
            {
               if (FileExists(bytes))
                  LicenseUpdateError = bytes.ToString();

               return _Licensed = false;
            }

            if (bytes == 1)
            {
               LicenseClientID = br.ReadInt32();
               LicenseRevision = LicenseClientID > 0 ? br.ReadInt32() : 0;

               LicenseArgs = br.ReadString();
            }
            else
            {
               LicenseClientID = LicenseRevision = 0;
               LicenseArgs = Empty;
            }

            // Version 0 stores the day count as one byte; version 1 stores it as Int32.
            LicenseDays = bytes == 0 ?
               br.ReadByte() :
               br.ReadInt32();

            // Zero days means a perpetual key with no start date.
            if (LicenseDays == 0)
            {
               LicenseStart = DateTime.MinValue;
               _Licensed = true;
            }
            else
            {
               LicenseStart = DateTime.FromBinary(br.ReadInt64()) - TimeSpan.FromDays(1);
               // With key time T and 30 days, the check is StartTime > T minus 1 day and StartTime
               // < T plus 31 days, a one-day margin on both sides.
               _Licensed = Time.StartTime > LicenseStart &&
                  Time.StartTime < LicenseEnd + TimeSpan.FromDays(1);
            }

            LicenseClient = br.ReadString();
            LicenseScreensCount = br.ReadInt32();

            // User names are read only while still licensed. Version 1 always has the section;
            // version 0 has it only if bytes remain.
            if (_Licensed && (bytes == 1 || Data.NotEOS(br)))
            {
               if (bytes == 1)
               {
                  int
                     len = br.ReadInt16();

                  // A -1 count binds the key to the current user and saves it at once. A fallback
                  // key file is not rewritten here, because it is rewritten under the default name
                  // further down.
                  if (len == -1)
                  {
                     LicenseUserNames = new string[] { Environment.UserName };

                     if (IsEmpty(delKeyFile) && !WriteLicense(file))
                        return _Licensed = false;
                  }
                  else if (len == 0)
                  {
                     LicenseUserNames = null;
                  }
                  else if (len > 0)
                  {
                     LicenseUserNames = new string[len];

                     for (int i = 0; i < len; i++)
                        LicenseUserNames[i] = br.ReadString();

                     // _Licensed stays true if any stored name equals the current user and becomes
                     // false if none does.
                     for (int i = 0; i < len; i++)
                     {
                        _Licensed = LicenseUserNames[i] == Environment.UserName;

                        if (_Licensed)
                           break;
                     }
                  }
               }
               else
               {
                  // Version 0 stores one name; an empty name binds the key to the current user in
                  // the same way as the -1 count.
                  LicenseUserNames = new string[] { br.ReadString() };

                  if (IsEmpty(LicenseUserNames[0]))
                  {
                     LicenseUserNames[0] = Environment.UserName;

                     if (IsEmpty(delKeyFile) && !WriteLicense(file))
                        return _Licensed = false;
                  }
                  else
                     _Licensed = LicenseUserNames[0] == Environment.UserName;
               }
            }
            else
               LicenseUserNames = null;
         }
         finally
         {
            br?.Dispose();
         }

         // Moves a key found under another name to the default key path, deleting the old file
         // only when the write succeeded.
         if (NotEmpty(delKeyFile))
         {
            if (WriteLicense(Join(AppPath, Product, ".key"), silent))
               Files.Delete(delKeyFile, true);
         }

         #region Local drives
         // Marker files are named by a hex string hashed through Hash.B2.Get from the app drive's
         // label, format, total size and drive type. A licensed run creates the marker, and an
         // unlicensed run counts as licensed if the marker already exists.
         if (Directory.Exists(LDsPath))
         {
            try
            {
               DriveInfo
                  di = new DriveInfo(AppPath[0].ToString());

               string
                  pcode = Join(
                     di.VolumeLabel,
                     di.DriveFormat,
                     di.TotalSize.ToString(),
                     ((int)di.DriveType).ToString()),
                  exec = Join(
                     LDsPath,
                     HexFromBytes(Hash.B2.Get(ToBytes(pcode), 8), false),
                     ".txt");

               if (_Licensed)
                  Files.Create(exec, silent);
               else
                  _Licensed = Files.Is(exec);
            }
            catch (Exception ex)
            {
               Say(silent, ex, true);
            }
         }
         #endregion Local drives

         return true;
      }
      /// <summary>
      /// Clears SetLicensed first so Licensed serves the cache from now on. Store packages are
      /// always licensed; other copies reread the default key.
      /// </summary>
      private static bool
         UpLicense(bool silent = true)
      {
         SetLicensed = false;

         if (IsStoreApp)
            _Licensed = true;
         else
            ReadLicense(Empty, silent);

         return _Licensed;
      }
      #endregion License

      #region Drive checks
      // NTFS supports per user file/folder restrictions.
      // Fixed drives support auto run on login, and deletion or unmount prevention.
      public static bool
         RunsOnNTFS(bool silent = false)
      {
         if (SetRunsOnNTFS)
         {
            try
            {
               // The drive is taken from the first character of AppPath; store packages count as
               // NTFS without a check.
               _RunsOnNTFS = IsStoreApp ||
                  new DriveInfo(AppPath[0].ToString()).DriveFormat == "NTFS";

               SetRunsOnNTFS = false;
            }
            catch (Exception ex)
            {
               if (!silent)
                  UI.Say(ex.Message, true, true, false);
            }
         }

         return _RunsOnNTFS;
      }
      public static bool
         RunsOnFixedDrive(bool silent = false)
      {
         if (SetRunsOnFixedDrive)
         {
            try
            {
               _RunsOnFixedDrive = IsStoreApp ||
                  new DriveInfo(AppPath[0].ToString()).DriveType == DriveType.Fixed;

               SetRunsOnFixedDrive = false;
            }
            catch (Exception ex)
            {
               if (!silent)
                  UI.Say(ex.Message, true, true, false);
            }
         }

         return _RunsOnFixedDrive;
      }
      /// <summary>
      /// Unlike the two checks above, this queries the drive on every call and caches nothing.
      /// </summary>
      public static bool
         RunsOnFixedNTFS(bool silent = false)
      {
         try
         {
            DriveInfo
               di = new DriveInfo(AppPath[0].ToString());

            return
               di.DriveType == DriveType.Fixed &&
               di.DriveFormat == "NTFS";
         }
         catch (Exception ex)
         {
            if (!silent)
               UI.Say(ex.Message, true, true, false);
         }

         return false;
      }
      public static bool
         RunsWithAdminRights(bool silent = false)
      {
         // Env.UserIsAdmin decides through its out argument whether later calls query again.
         if (SetRunsWithAdminRights)
            _RunsWithAdminRights = Env.UserIsAdmin(out SetRunsWithAdminRights, silent);

         return _RunsWithAdminRights;
      }
      #endregion Drive checks

      #region Derived
      /// <summary>
      /// Login start is offered only outside store packages and only from a fixed drive.
      /// </summary>
      public static bool
         CanStartup => !IsStoreApp && RunsOnFixedDrive();
      public static bool
         IsStoreAppOrCanStartup => IsStoreApp || CanStartup
         ;
      #endregion Derived

      #region Modes
      /// <summary>
      /// Set in Run: true when the library path lies under a WindowsApps folder and a probe file
      /// cannot be created there.
      /// </summary>
      public static bool
         IsStoreApp { get; private set; } = false;
      #endregion Modes

      #region Startup
      /// <summary>
      /// Lock named "Start" for the main app or the module ID for modules; CanRun is whether this
      /// process got it.
      /// </summary>
      private static Threads.AppLock
         LockStart;
      /// <summary>
      /// Callbacks stored by Run and Set. UpSet runs on power resume in multi-user mode, RemEvents
      /// during RemoveEvents, and LicenseTrialExpired when a trial turns invalid on resume.
      /// </summary>
      private static MethodInvoker
         UpSet,
         RemEvents,
         LicenseTrialExpired;
      internal static MethodInvoker
         BeforeUpdate;

      internal static bool
         IsModule { get; private set; } = false;
      public static bool
         StartedOnLogin { get; private set; } = false;
      /// <summary>
      /// True when the shared start lock was not obtained but the lock tied to this AppPath was.
      /// </summary>
      public static bool
         RunsElsewhere => LockStart != null && LockStart.Closed &&
            LockStartPath != null && LockStartPath.Open;
      public static bool
         CanRun { get; private set; } = false;
      public static bool
         FirstRun { get; private set; } = false;
      public static bool
         FirstRunNewVersion { get; private set; } = false;
      #endregion Startup

      #region Directory structure
      public static readonly string
         AppData = Paths.AppData;

      #region Methods
      /// <summary>
      /// Outside store packages this is plain concatenation, with global choosing the shared data
      /// root. In a store package there are two candidate folders, and the preferred one is AppData
      /// when safe is set, DataPath otherwise. An existing folder in the other place is moved over;
      /// if the move fails, the partial target is deleted and the old folder is kept.
      /// </summary>
      public static string
         DataDir(string name, bool safe = false, bool global = false)
      {
         if (IsStoreApp)
         {
            string
               dir1 = Join(AppData, name, DS),
               dir2 = Join(DataPath, name, DS);

            if (safe)
            {
               if (Folders.Is(dir1))
                  return dir1;

               if (Folders.Is(dir2))
               {
                  if (Folders.Move(dir2, dir1, true))
                     return dir1;
                  else
                  {
                     Folders.Delete(dir1, true);
                     return dir2;
                  }
               }
               else
                  return dir1;
            }

            if (Folders.Is(dir2))
               return dir2;

            if (Folders.Is(dir1))
            {
               if (Folders.Move(dir1, dir2, true))
                  return dir2;
               else
               {
                  Folders.Delete(dir2, true);
                  return dir1;
               }
            }

            return dir2;
         }
         else
            return (global ? DataPathGlobal : DataPath) + name + DS;
      }
      /// <summary>
      /// Same choice and migration as DataDir, but under the Settings folders, with SettPath and
      /// SettPathGlobal outside store packages.
      /// </summary>
      public static string
         Dir(string name, bool safe = false, bool global = false)
      {
         if (IsStoreApp)
         {
            string
               dir1 = Join(AppData, "Settings", DS, name, DS),
               dir2 = Join(SettPath, name, DS);

            if (safe)
            {
               if (Folders.Is(dir1))
                  return dir1;

               if (Folders.Is(dir2))
               {
                  if (Folders.Move(dir2, dir1, true))
                     return dir1;
                  else
                  {
                     Folders.Delete(dir1, true);
                     return dir2;
                  }
               }
               else
                  return dir1;
            }

            if (Folders.Is(dir2))
               return dir2;

            if (Folders.Is(dir1))
            {
               if (Folders.Move(dir1, dir2, true))
                  return dir2;
               else
               {
                  Folders.Delete(dir2, true);
                  return dir1;
               }
            }

            return dir2;
         }
         else
            return (global ? SettPathGlobal : SettPath) + name + DS;
      }
      /// <summary>
      /// Same preference as Dir for a single file. A failed move keeps the old location and deletes
      /// nothing.
      /// </summary>
      public static string
         File(string name, bool safe = false, bool global = false)
      {
         if (IsStoreApp)
         {
            string
               settingsFolder = "Settings",
               file1 = Join(AppData, settingsFolder, DS, name),
               file2 = SettPath + name;

            if (safe)
            {
               if (Files.Is(file1))
                  return file1;

               if (Files.Is(file2))
               {
                  if (Files.Move(file2, file1, true, false))
                     return file1;
                  else
                     return file2;
               }
               else
                  return file1;
            }

            if (Files.Is(file2))
               return file2;

            if (Files.Is(file1))
            {
               if (Files.Move(file1, file2, true, false))
                  return file2;
               else
                  return file1;
            }

            return file2;
         }
         else
            return (global ? SettPathGlobal : SettPath) + name;
      }
      /// <summary>
      /// Resolves each name through File with the given safe flag; global is always false here.
      /// </summary>
      public static string[]
         File(bool safe, params string[] names)
      {
         int
            len = names.Length;
         string[]
            ret = new string[len];

         for (int i = 0; i < len; i++)
            ret[i] = File(names[i], safe);

         return ret;
      }
      /// <summary>
      /// A form named "Main" maps to FormsPath + "Main_Bounds.dat".
      /// </summary>
      public static string
         FormsFile(Form f)
      {
         return Join(FormsPath, f.Name, "_", "Bounds", ".dat");
      }
      /// <summary>
      /// Subfolders apply only to store packages; otherwise, or with an empty name, AppPath is
      /// returned.
      /// </summary>
      public static string
         GetStorePath(string dir)
      {
         if (!NotEmpty(dir) || !IsStoreApp)
            return AppPath;

         return AppPath + dir + DS;
      }
      public static void
         DeleteFromNewUsers(params string[] dataFilesOrFolders) => RemoveFromNewUsers.AddRange(dataFilesOrFolders);
      #endregion Methods
      #endregion Directory structure

      #region App start
      /// <summary>
      /// Args[0] is the executable path, which is why GotArg defaults to index 1.
      /// </summary>
      public static readonly string[]
         Args = Environment.GetCommandLineArgs();

      #region SetAppIcon()
      private static void
         SetAppIcon(Icon icon)
      {
         if (icon != null) AppIcon = icon;
      }
      #endregion SetAppIcon()

      /// <summary>
      /// Returns CanRun. The run callback is invoked when this process holds the start lock, and no
      /// otherwise. Event handlers stay registered only until the chosen callback returns. Any
      /// exception is reported through ReportCrash, which ends the process.
      /// </summary>
      public static bool
         Run(Icon appIcon,
         MethodInvoker run = null, MethodInvoker no = null,
         MethodInvoker remEvents = null, MethodInvoker beforeUpdate = null, MethodInvoker trialExpired = null,
         string moduleAppLockID = null, bool? useThemes = true, string appID = null)
      {
         #region Update()
         // Runs in the temporary updater copy. update.txt in its folder lists the install folder,
         // the installed exe name, then the downloaded module names, each carrying an extra
         // extension. Any failed delete, rename or config write ends the update at that point.
         void update()
         {
            if (Files.ReadLines(AppPath + "update.txt", out string[] lines, out int linesc,
               true, false))
            {
               string
                  folder = Paths.GetDirDS(lines[0]),
                  file = folder + lines[1],
                  folder_file = folder + Paths.RemoveExt(lines[2]),
                  folder_fileName = Paths.GetNameWithoutExt(folder_file);

               #region Delete
               // Each name in delete.txt, minus its last extension, is removed from the install
               // folder first; an exe also loses its .config file.
               if (Files.ReadLines(AppPath + "delete.txt", out string[] dLines, out int dLinesc,
                  true, false))
               {
                  for (int i = 0; i < dLinesc; i++)
                  {
                     string
                        target = folder + Paths.RemoveExt(dLines[i]);

                     if (!Files.Delete(target, false))
                        return;

                     if (target.EndsWith(".exe", Case))
                        Files.Delete(target + ".config", true);
                  }
               }
               #endregion Delete

               // Deleting the old exe must succeed before anything is renamed; the caller waited
               // for the start lock to be freed first.
               if (Files.Delete(file, false))
               {
                  #region App & AppConfig
                  Files.Delete(file + ".config", true);

                  // Each downloaded file, such as "App.exe.dat", replaces "App.exe": the target is
                  // deleted, the download is renamed to it, and an exe gets a fresh config.
                  for (int i = 2; i < linesc; i++)
                  {
                     string
                        nameWithoutExt = Paths.RemoveExt(lines[i]),
                        target = folder + nameWithoutExt;

                     if (!Files.Delete(target, false))
                        return;

                     if (!Files.Rename(folder + lines[i], nameWithoutExt, false, false))
                        return;

                     if (nameWithoutExt.EndsWith(".exe", Case))
                        if (!WriteAppConfig(target, false, false))
                           return;
                  }
                  #endregion App & AppConfig

                  #region Folder/ File and Reg name
                  #region Folder_File_Reg
                  #region Sol
                  // If the installed exe had a name other than Product, the new Product exe is
                  // moved onto the old name, so the path stays the same.
                  if (Paths.RemoveExt(lines[1]) != Product)
                  {
                     if (Files.Move(folder_file, file, false, true))
                     {
                        Files.Move(folder_file + ".config", file + ".config", false, true);
                        folder_file = file;
                     }
                  }
                  #endregion Sol

                  #region Reg
                  // When the final exe name differs from the original, an enabled admin login
                  // registration is moved from the old exe to the new one.
                  if (lines[1] != Paths.GetName(folder_file) ||
                     folder_fileName != Product)
                  {
                     if (Reg.IsStartupEnabled(file,
                        out bool isAdmin, true, false) && isAdmin)
                     {
                        if (Reg.DisableStartup(file, true, false))
                           Reg.EnableStartup(folder_file, folder_fileName, null, true, false);
                     }
                  }
                  #endregion Reg
                  #endregion Folder_File_Reg
                  #endregion Folder/ File and Reg name

                  // Starts the updated app from the install folder; the updater exits right after.
                  PELRIMEX.Run.Exe(folder_file, null, false);
               }
            }
         }
         #endregion Update()

         #region Init
         if (NotEmpty(appID))
            AppID = appID;

         // Update mode applies only to a main app started with exactly "update". It polls the
         // "Start" lock up to 10 times, 500 ms apart, so about 5 seconds, and then updates even if
         // the lock is still held.
         if (Args.Length == 2 && Args[1] == "update" && IsEmpty(moduleAppLockID))
         {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            SetAppIcon(appIcon);

            int
               attempts = 10;

            while (Threads.AppLock.IsClosed(
               "Start", true, false))
            {
               Wait(500);

               if (--attempts == 0)
                  break;
            }

            update();
            Environment.Exit(0);
         }

         RemEvents = remEvents;
         BeforeUpdate = beforeUpdate;
         LicenseTrialExpired = trialExpired;

         try
         {
            #region Event handlers
            // Registered before any other start-up work, so crashes in that work are reported.
            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
            SystemEvents.SessionEnding += SystemEvents_SessionEnding;
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;

            AppDomain.CurrentDomain.UnhandledException +=
               CurrentDomain_UnhandledException;
            Application.ThreadException += Application_ThreadException;
            Application.ThreadExit += Application_Exit;
            Application.ApplicationExit += Application_Exit;
            #endregion Event handlers

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            IsModule = NotEmpty(moduleAppLockID);

            string
               appLockID = IsModule ? moduleAppLockID : "Start";

            // If the start lock is not obtained, the process is treated as a module: no exe path
            // is stored and login detection is skipped.
            LockStart = new Threads.AppLock(appLockID, false, false);
            CanRun = LockStart.Open;

            if (CanRun)
               Exe = Process.GetCurrentProcess().MainModule.FileName;
            else
               IsModule = true;

            SetAppIcon(appIcon);

            UseThemes = useThemes;

            #region AppPath
            // The path comes from the executing assembly's CodeBase, so it is the folder of this
            // library.
            string
               path = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            // The probe file is named "True.dat" or "False.dat" after IsModule. Failing to create
            // it inside a WindowsApps path marks a store package, whose AppPath then comes from
            // Paths.GetDirDS.
            IsStoreApp =
               path.Contains(DS + "WindowsApps" + DS) &&
               !Files.Create(AddDS(path) + IsModule.ToString() + ".dat", true);
            AppPath = IsStoreApp ? Paths.GetDirDS(path) : AddDS(path);
            #endregion AppPath

            // Reading Licensed here is the first key read, so AppPath must already be set.
            MultiUserMode = !IsStoreApp && Licensed && Files.Is(AppPath + "MultiUserMode.txt");
            PerUserData = !IsStoreApp && Files.Is(AppPath + "PerUserSettings.txt");

            if (Files.ReadLine(AppPath + "UpdateServer.txt", out string updateServer, true))
               UpdateServer = updateServer;

            LockStartPath = new Threads.AppLock(appLockID + US + HexFromBytes(Hash.B2.Get(ToBytes(AppPath), 8), false), false, false);

            // Only the main instance that got the start lock registers the default update files:
            // the exe and the library with a .dat suffix.
            if (CanRun && !IsModule)
            {
               UpdateModules.Add(Product + ".exe.dat");
               UpdateModules.Add("PELRIMEX.dll.dat");
            }

            // RemoveFromNewUsers, IsStoreApp, PerUserData and AppPath must already be set, because
            // GetDataPath uses them and may seed a new per-user copy.
            DataPath = GetDataPath();

            if (Folders.Missing(DataPath))
               FirstRun = true;

            SettPath = DataPath + "Settings" + DS;
            SettPathGlobal = DataPathGlobal + "Settings" + DS;
            FormsPath = SettPath + "Forms" + DS;
            LangsPath = DataPath + "Languages" + DS;
            ThemesPath = DataPath + "Themes" + DS;

            LDsPath = SettPathGlobal + "LDs" + DS;

            // Store packages take an idle time above 1000 as a login start; other copies need the
            // "startup" argument. Either way, a short system uptime (SystemOnTime < 65535) or an
            // OnLogin.dat left from the last session end also counts.
            if (!IsModule)
            {
               if (IsStoreApp)
                  StartedOnLogin = Env.IdleTime > 1000;
               else
                  StartedOnLogin = GotArg("startup");

               if (!StartedOnLogin)
                  StartedOnLogin = Env.SystemOnTime < 65535 || Files.Is(File("OnLogin.dat"));
            }

            // Without the lock, the no callback runs instead of run; the events are removed after
            // either returns.
            var
               exec = CanRun ? run : no;
            exec?.Invoke();

            RemoveEvents();
         }
         catch (Exception ex)
         {
            ReportCrash(ex);
         }
         #endregion Init

         #region GetDataPath()
         // Store packages keep data in a per-user folder on the Windows drive, used as both local
         // and global root. Other copies use the Data folder in AppPath as the global root, and
         // per-user mode gives each user a copy.
         string GetDataPath()
         {
            if (IsStoreApp)
            {
               #region Centralize user settings
               string
                  userName = Environment.UserName,
                  userNameFile = AppData + "UserName.txt";

               #region Load
               // UserName.txt records the last user. If a different recorded user has a folder and
               // the current user has none, that folder is renamed to the current user, so data
               // survives a user rename.
               if (!IsModule)
               {
                  try
                  {
                     if (Files.Is(userNameFile))
                     {
                        string
                           newUserName = System.IO.File.ReadAllText(userNameFile, Encoding.UTF8);

                        if (newUserName.Length > 0 &&
                           newUserName != userName && Folders.Is(SD(newUserName)))
                        {
                           if (Folders.Missing(SD(userName)))
                              Directory.Move(SD(newUserName), SD(userName));

                           System.IO.File.WriteAllText(userNameFile, userName, Encoding.UTF8);
                        }
                     }
                     else
                        System.IO.File.WriteAllText(userNameFile, userName, Encoding.UTF8);
                  }
                  catch { }
               }
               #endregion Load

               string
                  path = SD(userName) + DS;
               DataPathGlobal = path;

               return path;
               #endregion Centralize user settings
            }
            else
            {
               #region MU/ PU
               string
                  sharePath = AppPath + "Data";

               // Creates a per-user copy only the first time, from the shared Data folder.
               // Machine-wide items such as the update marker, standby registry file, IPC and LDs
               // folders are removed, then every RemoveFromNewUsers entry. Copy errors are shown
               // but do not stop start-up.
               string
                  GetDP(string copyPath)
               {
                  if (!IsModule && Folders.Is(sharePath) && Folders.Missing(copyPath))
                  {
                     try
                     {
                        Microsoft.VisualBasic.FileIO.FileSystem.
                           CopyDirectory(sharePath, copyPath);

                        string
                           settings = Join(copyPath, DS, "Settings", DS);

                        Files.Delete(settings + "CheckForUpdates.txt", true);
                        Files.Delete(settings + "EnableStandbyS3.reg", true);
                        Folders.Delete(settings + "IPC", true);
                        Folders.Delete(settings + "LDs", true);

                        for (int i = 0, len = RemoveFromNewUsers.Count; i < len; i++)
                        {
                           string
                              path;
                           var
                              folderFile = RemoveFromNewUsers[i];

                           if (folderFile.StartsWith(DS))
                              path = Join(copyPath, DS, "Settings", folderFile);
                           else
                              path = Join(copyPath, DS, folderFile);

                           if (Paths.IsFolder(path))
                              Folders.Delete(path, true);
                           else
                              Files.Delete(path, true);
                        }
                     }
                     catch (Exception ex)
                     {
                        Say(ex, false);
                     }
                  }

                  return copyPath + DS;
               }

               DataPathGlobal = sharePath + DS;

               if (PerUserData)
               {
                  #region APD
                  // Installs under Program Files, or with AppDataSettings.txt, keep per-user data
                  // in AppData under company and AppID. Other installs use "Data (UserID)" beside
                  // the shared folder.
                  if (Files.Is(AppPath + "AppDataSettings.txt") ||
                     AppPath.StartsWith(Paths.ProgramFiles, Case))
                     return GetDP(Join(AppData, Application.CompanyName, DS, AppID));
                  #endregion APD
                  #region UD
                  return GetDP(sharePath + " (" + UserID + ")");
                  #endregion UD
               }
               #endregion MU/ PU
            }

            // Without per-user data every user shares the Data folder.
            return DataPathGlobal;
         }
         #endregion GetDataPath

         #region SD()
         // For AppID "App" and user "ann" this gives the Windows drive path + "Store AppData" + DS
         // + "App (ann)".
         string SD(string user) => Paths.WinDrive + "Store AppData" + DS + AppID + " (" + user + ")";
         #endregion SD()

         return CanRun;
      }
      #endregion App start

      #region Settings
      /// <summary>
      /// Expected after Run has set the paths. It rereads the license with messages, and on a
      /// changed product version it extracts resources and writes the version marker. It starts the
      /// IPC watcher on NTFS, then either loads UI settings (licensed modules) or sets up the main
      /// UI.
      /// </summary>
      public static void
         Set(ResourceManager resMan, bool silent,
         MethodInvoker extractResources = null, FileSystemEventHandler ipc = null, MethodInvoker upSet = null,
         bool showChanges = true)
      {
         ResMan = resMan;

         // A failed read with an error code reports the code; otherwise an unlicensed day-limited
         // key is reported as an expired trial.
         if (!UpLicense(silent))
         {
            if (NotEmpty(LicenseUpdateError))
               Say(Trans.Get("Failed to read license information.") + NL +
                  Trans.Get("Error code:") + SP + LicenseUpdateError, true, false, false);
            else if (LicenseExpires)
               Say(Trans.Get("Trial license has expired. Some features are disabled."), true, false, false);
         }

         if (MultiUserMode)
            UpSet = upSet;

         if (!IsModule)
         {
            // A missing Version.txt, or one holding another version, marks the first run of this
            // version.
            string
               version_info_file = File("Version.txt", true);

            if (!ReadText(version_info_file, out string version_info, silent) ||
               version_info != Application.ProductVersion)
            {
               FirstRunNewVersion = true;

               SettDirWasMissing = Folders.Missing(SettPath);

               // CheckForUpdates.txt is created only when the settings folder is new; silent
               // update checks run only while that file exists.
               if (!IsStoreApp && SettDirWasMissing)
                  CreateSettFileCon("CheckForUpdates.txt", SkipPathType.File);

               extractResources?.Invoke();

               WriteTextCon(Application.ProductVersion, version_info_file, SkipPathType.None);

               string
               content = "Windows Registry Editor Version 5.00" + NL +
                  @"[HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Power]" + NL +
                  @"""PlatformAoAcOverride""=dword:00000000";

               // The registry file goes to the global settings folder, and only on a fresh
               // settings folder.
               if (SettDirWasMissing)
                  WriteTextCon(content, File("EnableStandbyS3.reg", global: true), SkipPathType.File);

               ShowAppChanges = showChanges;
            }
         }

         if (ipc != null && RunsOnNTFS(silent))
         {
            // The watcher covers the global settings folder and its subfolders for created and
            // changed files. SynchronizingObject makes the handler run on the UI.EmptyForm thread.
            if (Folders.Create(SettPathGlobal, silent) && IPC.Init())
            {
               FsWatcherHandle = UI.EmptyForm.Handle;

               FsWatcher.SynchronizingObject = UI.EmptyForm;
               FsWatcher.NotifyFilter =
                  NotifyFilters.FileName | NotifyFilters.LastWrite;
               FsWatcher.Filter = "*.*";
               FsWatcher.Path = SettPathGlobal;
               FsWatcher.IncludeSubdirectories = true;
               FsWatcher.Created += ipc;
               FsWatcher.Changed += ipc;
               FsWatcher.EnableRaisingEvents = true;
            }
         }

         // A licensed module only loads UI settings. The main app creates the UI timer, consumes
         // the OnLogin.dat marker and shows settings.
         if (IsModule)
         {
            if (Licensed)
            {
               ReadSettings(true);
               return;
            }
         }
         else
         {
            UI.TimerUpdateUI = new System.Windows.Forms.Timer();
            UI.TimerUpdateUI.Tick += UI.TimerUpdateUI_Tick;

            Files.Delete(File("OnLogin.dat"), silent);

            UI.ShowSettings(silent);
         }
      }

      private static bool
         WriteAppConfig(string exePath, bool skipExisting = false, bool silent = false)
      {
         return Files.WriteText(exePath + ".config", Properties.Resources.Config,
            skipExisting, silent);
      }

      /// <summary>
      /// Can run several times, after Run's callback, on thread or app exit and on a crash.
      /// Unsubscribing a handler that is not attached has no effect, and RemEvents is invoked each
      /// time.
      /// </summary>
      private static void
         RemoveEvents()
      {
         #region Event handlers
         SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
         SystemEvents.SessionEnding -= SystemEvents_SessionEnding;
         SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
         SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;

         AppDomain.CurrentDomain.UnhandledException -=
            CurrentDomain_UnhandledException;
         Application.ThreadException -= Application_ThreadException;
         Application.ThreadExit -= Application_Exit;
         Application.ApplicationExit -= Application_Exit;
         #endregion Event handlers

         RemEvents?.Invoke();

         LockStart?.Dispose();
         LockStartPath?.Dispose();

         // Invisible icons from here: GC will just dispose NIcon,
         // leaving ghosts in the taskbar
         UI.NIcon?.Dispose();
      }

      #region Event handlers
      private static void
         SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
      {
      }

      private static void
         SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
      {
         // Cancel ends as false, so the marker write never blocks the session from ending.
         e.Cancel = true;

         // Corectly process start at login settings
         if (!IsModule)
            Files.Create(File("OnLogin.dat"), true);

         e.Cancel = false;
      }

      private static void
         SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
      {
         // On resume the multi-user refresh callback runs. A day-limited key is reread, and the
         // expiry callback fires if it no longer grants a license.
         if (e.Mode == PowerModes.Resume)
         {
            if (MultiUserMode)
               UpSet?.Invoke();

            if (LicenseExpires && !UpLicense())
               LicenseTrialExpired?.Invoke();
         }
      }

      private static void
         SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
      {
         // Zero clears the cached screen values so they are computed again.
         UI.ScreenCount = 0;
         UI.PrimaryScreenScalingFactor = 0;

         // Many apps listen for this event when double DPI scaling is involved,
         // and we want to keep as many apps as possible from acting on it directly,
         // as this will have them double downscale. Instead we give Windows explorer
         // time to perform the primary scaling factor update, and ask the app to make
         // a decision when the timer responsible for misc checks ticks 1st.
         UI.TimerUpdateUI.Enabled = false;
         UI.TimerUpdateUI.Enabled = true;
      }

      private static void
         Application_Exit(object sender, EventArgs e)
      {
         RemoveEvents();
      }

      private static void
         Application_ThreadException(object sender, ThreadExceptionEventArgs e)
      {
         ReportCrash(e.Exception);
      }

      private static void
         CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
      {
         // Non-Exception error objects only unhook events and show their value; the process is not
         // ended here.
         Exception ex = e.ExceptionObject as Exception;

         if (ex != null)
         {
            ReportCrash(ex);
            return;
         }

         RemoveEvents();
         Say(string.Format("{0} crashed with error code: {1}",
            Product, e.ExceptionObject), true, true, false);
      }
      #endregion Event handlers

      /// <summary>
      /// Writes the crash log to DataPath, or the desktop if that path is unusable, with a
      /// timestamp in the name. It then ends the process with exit code 1.
      /// </summary>
      internal static void
         ReportCrash(Exception ex)
      {
         RemoveEvents();

         string
            dir = Paths.TryDir(DataPath, Paths.Desktop),
            logFile = dir + Product + " crash log " + Time.ToStr(DateTime.Now, true) + ".txt";

         Say(ex, Product + " crashed. Send this to " + SupportEmail, true, logFile);

         Environment.Exit(1);
      }
      #endregion Settings

      #region UpdateModules
      public static readonly List<string>
         UpdateModules = new List<string>();

      /// <summary>
      /// Keeps only names that resolve inside AppPath. "sub\a.dll" passes, but "..\a.dll" and a
      /// name resolving to AppPath itself do not, because of the length check. Path errors count as
      /// outside.
      /// </summary>
      private static bool
         IsInAppPath(string name)
      {
         try
         {
            string
               basePath = Path.GetFullPath(AddDS(AppPath)),
               fullPath = Path.GetFullPath(Path.Combine(basePath, name));

            return fullPath.Length > basePath.Length &&
               fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
         }
         catch
         {
            return false;
         }
      }
      #endregion UpdateModules

      #region Updates
      /// <summary>
      /// PauseUpdate delays prompts while the user is active, StopUpdate and StopUpdateMessage
      /// abort the check, and AppUpdating keeps a second check from starting.
      /// </summary>
      public static bool
         AppUpdating = false,
         PauseUpdate = false,
         StopUpdate = false;
      public static bool
         ShowAppChanges = false;

      // Call Files.Delete() rather than delete on a way out,
      // because the previous update may be stuck and we don't
      // want any other option than to block the update.
      internal static void
         CheckForUpdates(bool silentCheck = true)
      {
         if (IsStoreApp || AppUpdating)
            return;

         string
            updateFile = File("CheckForUpdates.txt");

         // A silent check needs CheckForUpdates.txt, which stores the day of the month of the last
         // check.
         if (silentCheck && !Files.Is(updateFile))
            return;

         if (AppUpdating)
            return;

         AppUpdating = true;

         new Thread(() =>
         {
            #region Local
            // Returns false if the URL is missing or the body is empty; request errors go to the
            // caller's catch.
            bool
               GetUrlText(string url, out string text, bool checkExists = true)
            {
               text = Empty;

               if (checkExists && Web.FileMissing(url))
                  return false;

               using (WebResponse
                  response = WebRequest.Create(url).GetResponse())
               using (StreamReader
                  reader = new StreamReader(response.GetResponseStream(),
                     Encoding.UTF8))
               {
                  text = reader.ReadToEnd();
               }

               return NotEmpty(text);
            }

            // Always returns true, so "if (SayStop()) return" always leaves. It clears AppUpdating
            // and by default records today's check.
            bool
               SayStop(bool writeUpdateFile = true)
            {
               if (writeUpdateFile)
                  WriteUpdateFile();

               AppUpdating = false;
               return true;
            };

            bool
               CheckStop()
            {
               if (NotEmpty(StopUpdateMessage) || StopUpdate)
               {
                  if (!silentCheck && WaitNo())
                     UI.Say(Join(Trans.Get("To update the app:"), NL, StopUpdateMessage), true, true, false);

                  if (SayStop())
                     return true;
               }

               return false;
            };

            // Waits in 1-second steps while PauseUpdate is set and the idle time is below 1000.
            // With checkStop false it returns whether the update may go on and prompt. With
            // checkStop true it returns true only when a stop was requested.
            bool
               WaitNo(bool checkStop = false)
            {
               while (true)
               {
                  if (checkStop && CheckStop())
                     return true;

                  if (!PauseUpdate || !Env.GetIdleTime(out int idle) || idle >= 1000)
                     break;

                  Wait(1000);
               }

               return !checkStop && !StopUpdate;
            };

            void
               WriteUpdateFile()
            {
               if (silentCheck)
                  WriteText(DateTime.Now.Day.ToString(), updateFile, true);
            };
            #endregion Local

            // Only the day of the month is compared: a stored "14" skips silent checks on any
            // 14th.
            if (silentCheck && Files.ReadLine(updateFile, out string checkDay, true) &&
               NotEmpty(checkDay) && int.TryParse(checkDay, out int day) &&
               day == DateTime.Now.Day && SayStop(false))
               return;

            string
               upURL =
               UpdateServer + "update/" +
               Product.Replace(SP, US) + "/";

            List<string>
               delete_modules = new List<string>();
            int
               delete_modulesLen = 0;

            try
            {
               string
                  text;

               // A paused.txt on the server stops the check; any text in it is added to the
               // message.
               if (GetUrlText(upURL + "paused.txt", out text))
               {
                  if (!silentCheck && WaitNo())
                     UI.Say(Trans.Get("Updating the server. Please retry later.") +
                        (IsEmpty(text.Trim()) ? Empty : NL + text), false, true, false);

                  if (SayStop(false))
                     return;
               }

               // Client IDs are padded to four digits, so ID 7 uses LIDs/0007.txt. If its number
               // exceeds the key's revision, 0007.dat is downloaded as AppPath 0007.key, decrypted
               // and read. A higher revision is saved as the default key and other .key files are
               // deleted; otherwise the download is removed.
               if (LicenseClientID > 0 &&
                  GetUrlText(string.Format("{0}/LIDs/{1:0000}.txt", upURL, LicenseClientID),
                     out text) && int.Parse(text) > LicenseRevision)
               {
                  string
                     keyFile = string.Format("{0}{1:0000}.key", AppPath, LicenseClientID),
                     keyFileLast = Join(AppPath, Product, ".key");

                  #region License update
                  if (Files.Delete(keyFile, silentCheck))
                  {
                     using (var wc = new WebClient())
                        wc.DownloadFile(string.Format("{0}/LIDs/{1:0000}.dat", upURL,
                           LicenseClientID), keyFile);

                     int
                        currentRevision = LicenseRevision;

                     if (Files.DecryptText(keyFile, null, silentCheck) &&
                        ReadLicense(keyFile, silentCheck) && LicenseRevision > currentRevision)
                     {
                        if (WriteLicense(keyFileLast, silentCheck))
                           Folders.DeleteFilesExcept(AppPath, ".key", keyFileLast, false, true);
                        else
                           Files.Delete(keyFile, true);
                     }
                     else
                        Files.Delete(keyFile, true);
                  }
                  #endregion License update
               }

               using (WebResponse
                  response = WebRequest.Create(upURL + "version.txt").GetResponse())
               using (StreamReader
                  reader = new StreamReader(response.GetResponseStream(),
                     Encoding.UTF8))
               {
                  // The first line of version.txt is the server version. Licensed Windows 10 or
                  // newer copies read the other lines as module names, keeping only those inside
                  // AppPath; these then replace UpdateModules for download, update and delete.txt.
                  if (ExeVersion.From(reader.ReadLine()) <=
                     ExeVersion.From(Application.ProductVersion))
                  {
                     if (!silentCheck && WaitNo())
                        UI.Say(Trans.Get("You are using the latest version."), false, true, false);

                     if (SayStop())
                        return;
                  }
                  else if (Licensed && OS.OSVersion >= OSVersion.Win10)
                  {
                     while (!reader.EndOfStream)
                     {
                        string
                           m = reader.ReadLine().Trim();

                        if (NotEmpty(m) && IsInAppPath(m))
                        {
                           delete_modules.Add(m);
                        }
                     }

                     delete_modulesLen = delete_modules.Count;
                  }
                  else
                  {
                     // Unlicensed or older systems only get an offer to open the website.
                     string
                        osMsg = OS.OSVersion < OSVersion.Win10 ?
                        NL + Trans.Get("Automatic updates require Windows 10 or newer.") :
                        Empty;

                     if (WaitNo() && UI.Ask(Trans.Get("New version available. Visit website?") +
                        osMsg, false, false))
                        PELRIMEX.Run.Page(null, false);

                     if (SayStop())
                        return;
                  }
               }
            }
            catch (Exception ex)
            {
               if (!silentCheck && WaitNo())
                  UI.Say(ex, Trans.Get("Check for updates failed. Verify connection and retry.") +
                     NL + Trans.Get("If you see this error again, please update manually."), true);

               if (SayStop())
                  return;
            }

            // A silent check stops at the first download error. An interactive one retries while
            // the user picks retry, and stops when they decline.
            while (true)
            {
               if (CheckStop())
                  return;

               try
               {
                  #region Download update
                  using (WebClient
                     wc = new WebClient())
                  {
                     // Each module goes to AppPath under its downloaded name, after any old copy
                     // is deleted.
                     void
                        Download(List<string> modules)
                     {
                        for (int i = 0, len = modules.Count; i < len; i++)
                        {
                           var m = modules[i];
                           string
                              target = AppPath + m;

                           Files.Delete(target, false);

                           wc.DownloadFile(upURL + "/" + m, target);
                        }
                     }

                     Download(delete_modulesLen > 0 ? delete_modules : UpdateModules);
                  }
                  #endregion Download update

                  break;
               }
               catch (Exception ex)
               {
                  if (silentCheck)
                  {
                     if (SayStop(false))
                        return;

                     continue;
                  }

                  if (!WaitNo())
                     continue;

                  if (UI.Retry(ex, Trans.Get("Could not download new app version."), false))
                     continue;

                  if (SayStop(false))
                     return;
               }
            }

            // True only when a stop was requested while waiting.
            if (WaitNo(true))
               return;

            // Update
            if (UI.Ask(Trans.Get("New version available. Update now?"), false, false))
            {
               #region Update with external app
               if (CheckStop())
                  return;

               // The current exe, the library and a fresh config are copied to a Product folder in
               // the temp path, and update.txt is written there. That copy is started with
               // "update", and Run's update path then works from these files.
               WriteUpdateFile();

               try
               {
                  string
                     tempPath = Path.GetTempPath(),
                     tempFolder = tempPath + Product + DS,
                     updateApp = tempFolder + Product + ".exe";

                  Directory.CreateDirectory(tempFolder);
                  System.IO.File.Copy(Exe, updateApp, true);
                  System.IO.File.Copy(AppPath + "PELRIMEX.dll", tempFolder + "PELRIMEX.dll", true);

                  if (!WriteAppConfig(updateApp))
                  {
                     if (SayStop())
                        return;
                  }

                  StringBuilder
                     sb = new StringBuilder();
                  sb.AppendLine(AppPath);
                  sb.AppendLine(Paths.GetName(Exe));

                  // Returns false at the first module missing from AppPath, so no update list is
                  // written for an incomplete download.
                  bool
                     AddModules(List<string> modules)
                  {
                     for (int i = 0, len = modules.Count; i < len; i++)
                     {
                        var m = modules[i];

                        if (Files.Missing(AppPath + m))
                        {
                           UI.Say(Trans.Get("Downloaded update files are missing. Update cancelled."), true, true, false);
                           return false;
                        }

                        sb.AppendLine(m);
                     }

                     return true;
                  }

                  if (!AddModules(delete_modulesLen > 0 ? delete_modules : UpdateModules))
                  {
                     if (SayStop())
                        return;
                  }

                  // Add a file that has a list of files to be deleted
                  if (delete_modulesLen > 0)
                  {
                     if (!Files.WriteText(tempFolder + "delete.txt",
                        Join(NL, delete_modules.ToArray())) &&
                        SayStop())
                        return;
                  }
                  else
                     Files.Delete(tempFolder + "delete.txt", true);

                  if (!Files.WriteText(tempFolder + "update.txt", sb.ToString()) &&
                     SayStop())
                     return;

                  PELRIMEX.Run.Exe(updateApp, "update", false);

                  BeforeUpdate?.Invoke();
                  Application.Exit();
               }
               catch (Exception ex)
               {
                  UI.Say(ex, true);
               }
               #endregion Update with external app
            }
            else
            {
               // Delete
               if (delete_modulesLen > 0)
               {
                  // When the user declines, the downloaded files are deleted and today is
                  // recorded, so a silent check does not ask again that day.
                  for (int i = 0, len = delete_modulesLen; i < len; i++)
                     Files.Delete(AppPath + delete_modules[i], true);
               }
               else
               {
                  for (int i = 0, len = UpdateModules.Count; i < len; i++)
                     Files.Delete(AppPath + UpdateModules[i], true);
               }

               WriteUpdateFile();
            }

            // Reached after a declined or failed update; a started update ends the app instead.
            AppUpdating = false;
         }).Start();
      }
      #endregion Updates
   }
}
