using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using PELRIMEX.API;
using PELRIMEX.IO;
using static PELRIMEX.IO.Try;

namespace PELRIMEX
{
    /// <summary>
    /// One 1 instance of 'HotkeyManager' . Hotkeys are grouped together within 1 instance of 'HotkeyManager'
    /// </summary>
    public sealed class HotkeyManager
    {
        /// <summary>
        /// Contains all added hotkeys
        /// </summary>
        public List<Hotkey> Hotkeys = new List<Hotkey>();
        /// <summary>
        /// How many hotkeys this instance of 'HotkeyManager' contains
        /// </summary>
        public int Count = 0;

        /// <summary>
        /// Add hotkeys to the managers list of hotkeys. Note that hotkeys which is unavailable will continue being unavailable, doesn't matter how many times you try
        /// <para>Throws error if duplicate hotkey name</para> 
        /// </summary>
        /// <param name="silent">Determines whether to show error message or not</param>
        /// <param name="names">Hotkeys name, Note: should not be null or empty '""'</param>
        public HotkeyManager(bool silent, params string[] names)
        {
            // Count is fixed here from the names given; Hotkeys and Count must stay in step, since
            // every loop below bounds on Count rather than Hotkeys.Count.
            Count = names.Length;
            if (Count > 0)
            {
                for (int i = 0; i < Count; i++)
                {
                    // Each hotkey starts with a retrigger time of 100 before any saved keys are
                    // applied.
                    Hotkeys.Add(new Hotkey(names[i], 100));
                }
                // Saved key combinations are only loaded when there is at least one name to match
                // them against.
                Read(silent);
            }
        }

        /// <summary>
        /// Get a instance of 'Hotkey' with a given name
        /// </summary>
        /// <param name="name">Instance of 'Hotkey' which match this name will be returned</param>
        /// <param name="hk">Instance of 'Hotkey' which match the 'name'</param>
        /// <returns>Returns 'True' if found, else returns 'False'</returns>
        public bool Get(string name, out Hotkey hk)
        {
            // Names are compared with Str.Case, so two names differing only in a way that
            // comparison ignores resolve to the first one added.
            for (int t = 0; t < Count; t++)
                if (Hotkeys[t].Name.Equals(name, Str.Case))
                {
                    hk = Hotkeys[t];
                    return true;
                }

            // Null on a miss, so callers must check the return value before using hk.
            hk = null;
            return false;
        }

        /// <summary>
        /// Get index of a given name
        /// </summary>
        /// <param name="name">Index of a given name</param>
        /// <param name="index">Index of name</param>
        /// <returns>Returns 'True' if found, else returns 'False'</returns>
        public bool Get(string name, out int index)
        {
            for (int t = 0; t < Count; t++)
                if (Hotkeys[t].Name.Equals(name, Str.Case))
                {
                    index = t;
                    return true;
                }
            // -1 on a miss; index overloads elsewhere do not check for it and would throw if
            // passed -1.
            index = -1;
            return false;
        }

        /// <summary>
        /// Time before the event can retrigger
        /// </summary>
        /// <param name="name">Name of instance 'Hotkey' to set time on</param>
        /// <param name="ms">Milliseconds</param>
        public void CanRetriggerAfter(string name, int ms)
        {
            if (Get(name, out Hotkey hk))
            {
                hk.CanRetriggerAfter(ms);
            }
        }

        /// <summary>
        /// Time before the event can retrigger
        /// </summary>
        /// <param name="index">Index of instance 'Hotkey' to set time on</param>
        /// <param name="ms">Milliseconds</param>
        public void CanRetriggerAfter(int index, int ms)
        {
            // No bounds check: an index outside 0..Count-1 throws.
            Hotkeys[index].CanRetriggerAfter(ms);
        }

        /// <summary>
        /// Hotkeys 'Pressed' events
        /// <para>Note that events are ment to be put in the same order as 'HotkeyManager()' constructor</para>
        /// </summary>
        /// <param name="a">Event for each instance of 'Hotkey'</param>
        public void AddEvents(params EventHandler[] a)
        {
            // Events are only attached when exactly one handler per hotkey is given; any other
            // length is ignored without error, and handler t goes to the t-th name from the
            // constructor.
            if (Count == a.Length)
            {
                for (int t = 0; t < Count; t++)
                {
                    Hotkeys[t].HotkeyPressed += a[t];
                }
            }
        }

        /// <summary>
        /// Check if any of the hotkeys is currently being configured
        /// </summary>
        /// <param name="index">Index which which hotkeys currently being configured. If -1 = Not found</param>
        /// <returns>Returns 'True' if any, else 'False'</returns>
        public bool SettingUp(out int index)
        {
            // Hotkey.SettingUp holds a name, and it is shared across all managers, so this looks
            // it up in this manager only.
            return Get(Hotkey.SettingUp, out index);
        }

        /// <summary>
        /// Check if any of the hotkeys is currently configured
        /// </summary>
        /// <param name="name">Name which the hotkeys currently being configured</param>
        /// <returns>Returns 'True' if any, else 'False'</returns>
        public bool SettingUp(out string name)
        {
            // True whenever any hotkey anywhere is in setup, not only one from this manager.
            return Str.NotEmpty(name = Hotkey.SettingUp);
        }

        /// <summary>
        /// Register a hotkey which is set before
        /// </summary>
        /// <param name="index">The hotkey index to start setup for</param>
        /// <returns>Returns Hotkeys status when entering setup</returns>
        public string StartSetup(int index)
        {
            // The setup name is set before the status is built, so Status sees the hotkey as being
            // configured.
            Hotkey.SettingUp = Hotkeys[index].Name;
            return Status(index, true);
        }

        /// <summary>
        /// Register a hotkey which is set before
        /// </summary>
        /// <param name="hotkeyName">The hotkey name to start setup for</param>
        /// <returns>Returns Hotkeys status when entering setup</returns>
        public string StartSetup(string hotkeyName)
        {
            // The name is stored even when this manager has no hotkey of that name; Status then
            // returns an empty string.
            Hotkey.SettingUp = hotkeyName;
            return Status(hotkeyName, true);
        }

        /// <summary>
        /// End the users setup of a hotkey
        /// </summary>
        /// <param name="index">Index of the hotkey to end setup</param>
        /// <returns>Returns Hotkeys status when leaving setup</returns>
        public string EndSetup(int index)
        {
            // Setup is cleared for every hotkey, not only the one at index.
            Hotkey.SettingUp = Str.Empty;
            return Status(index, true);
        }

        /// <summary>
        /// End the users setup of a hotkey
        /// </summary>
        /// <param name="name">Name of the hotkey to end setup</param>
        /// <returns>Returns Hotkeys status when leaving setup</returns>
        public string EndSetup(string name)
        {
            Hotkey.SettingUp = Str.Empty;
            return Status(name, true);
        }

        /// <summary>
        /// How many hotkeys that is set
        /// </summary>
        /// <returns>Returns 'Int' of this instance of 'HotkeyManager' containing a hotkey</returns>
        public int CountHotkeysSet()
        {
            // Counts only hotkeys with keys set; this is the number written to the file header.
            int count = 0;
            for (int i = 0; i < Count; i++)
                if (Hotkeys[i].GotKeys)
                {
                    count++;
                }
            return count;
        }

        /// <summary>
        /// Register a hotkey with a keyboard button and combination. Note that max 1 hotkey combination is allowed at a time. 
        /// String name can't be empty or null. "" or "null". String name is not visible to the user, its just an identifier
        /// <para>Example: System Wide Key detection:  This method ignores <seealso cref="Hotkey.RequireFocus"/> and <seealso cref="Hotkey.Pause"/>, based on these two properties on <seealso cref="Hotkey"/>. If <seealso cref="Hotkey.AllowKeyBlock"/> is 'false', System wide detection is aktive. Which means going to other applications and pressing the shortcut keys is detected.</para>
        /// <para>If <seealso cref="Hotkey.AllowKeyBlock"/> is 'true', <seealso cref="Hotkey.RequireFocus"/> allow background key detection for when this instance does not require focus to get shortcut key(s)</para>
        /// </summary>
        /// <param name="name">Hotkey name. Note that string cant be empty or null.</param>
        /// <param name="ctrl">Ctrl key state, determines if the Ctrl key should be down or not</param>
        /// <param name="shift">Shift key state, determines if the Shift key should be down or not</param>
        /// <param name="alt">Alt key state, determines if the Alt key should be down or not</param>
        /// <param name="win">Window key state, determines if the Window key should be down or not</param>
        /// <param name="keyCode">Virtual key code which to listen for</param>
        /// <returns>Returns 'True' if registered, else 'False'</returns>
        public bool Register(string name, bool ctrl, bool shift, bool alt, bool win, Keys keyCode)
        {
            // An unknown name changes nothing and returns false.
            if (Get(name, out Hotkey hk))
            {
                //Setting hotkey
                hk.Ctrl = ctrl;
                hk.Shift = shift;
                hk.Alt = alt;
                hk.Win = win;
                hk.KeyCode = keyCode;
                //Register
                if (hk.Register())
                {
                    // The file is rewritten only after a successful system registration, so a
                    // failed combination is never saved.
                    Write();
                }
                // The new key values stay on the hotkey even when registration fails.
                return hk.Registered;
            }
            return false;
        }

        /// <summary>
        /// Register a hotkey with a keyboard button and combination. Note that max 1 hotkey combination is allowed at a time. 
        /// String name can't be empty or null. "" or "null". String name is not visible to the user, its just an identifier
        /// <para>Example: System Wide Key detection:  This method ignores <seealso cref="Hotkey.RequireFocus"/> and <seealso cref="Hotkey.Pause"/>, based on these two properties on <seealso cref="Hotkey"/>. If <seealso cref="Hotkey.AllowKeyBlock"/> is 'false', System wide detection is aktive. Which means going to other applications and pressing the shortcut keys is detected.</para>
        /// <para>If <seealso cref="Hotkey.AllowKeyBlock"/> is 'true', <seealso cref="Hotkey.RequireFocus"/> allow background key detection for when this instance does not require focus to get shortcut key(s)</para>
        /// </summary>
        /// <param name="index">Hotkey index</param>
        /// <param name="ctrl">Ctrl key state, determines if the Ctrl key should be down or not</param>
        /// <param name="shift">Shift key state, determines if the Shift key should be down or not</param>
        /// <param name="alt">Alt key state, determines if the Alt key should be down or not</param>
        /// <param name="win">Window key state, determines if the Window key should be down or not</param>
        /// <param name="keyCode">Virtual key code which to listen for</param>
        /// <returns>Returns 'True' if registered, else 'False'</returns>
        public bool Register(int index, bool ctrl, bool shift, bool alt, bool win, Keys keyCode)
        {
            //Setting hotkey
            Hotkeys[index].Ctrl = ctrl;
            Hotkeys[index].Shift = shift;
            Hotkeys[index].Alt = alt;
            Hotkeys[index].Win = win;
            Hotkeys[index].KeyCode = keyCode;
            //Register
            if (Hotkeys[index].Register())
            {
                // Same as the name overload: save only when registration succeeded.
                Write();
            }
            return Hotkeys[index].Registered;
        }

        /// <summary>
        /// Check if hotkey is registered
        /// </summary>
        /// <param name="name">Hotkey name</param>
        /// <returns>Returns 'True' if registered, else 'False'</returns>
        public bool Registered(string name)
        {
            return Get(name, out Hotkey hk) && hk.Registered;
        }

        /// <summary>
        /// Check if hotkey is registered
        /// </summary>
        /// <param name="index">Hotkey index</param>
        /// <returns>Returns 'True' if registered, else 'False'</returns>
        public bool Registered(int index)
        {
            return Hotkeys[index].Registered;
        }

        /// <summary>
        /// Unregister the hotkey, and reset its values
        /// </summary>
        /// <param name="name">Hotkey name</param>
        /// <returns>Returns 'True' if reset, else 'False'</returns>
        public bool Reset(string name)
        {
            // Values are cleared and saved only when unregistering succeeds; otherwise the old
            // combination stays.
            if (Get(name, out Hotkey hk) && hk.Unregister())
            {
                hk.Ctrl = hk.Shift = hk.Alt = hk.Win = false;
                hk.KeyCode = Keys.None;
                Write();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unregister the hotkey, and reset its values
        /// </summary>
        /// <param name="index">Hotkey index</param>
        /// <returns>Returns 'True' if reset, else 'False'</returns>
        public bool Reset(int index)
        {
            if (Hotkeys[index].Unregister())
            {
                Hotkeys[index].Ctrl = Hotkeys[index].Shift = Hotkeys[index].Alt = Hotkeys[index].Win = false;
                Hotkeys[index].KeyCode = Keys.None;
                Write();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unregister all the hotkeys within this instance of 'HotkeyManager'
        /// </summary>
        /// <returns>Returns 'True' on success, else 'False'</returns>
        public bool UnregisterHotkeys()
        {
            // Stops at the first failure, so later hotkeys stay registered.
            for (int i = 0; i < Count; i++)
                if (!Hotkeys[i].Unregister())
                {
                    return false;
                }
            return true;
        }

        /// <summary>
        /// Unregister all the hotkeys within this instance of 'HotkeyManager', then reset all the hotkeys'
        /// </summary>
        /// <returns>Returns 'True' on success, else 'False'</returns>
        public bool ResetHotkeys()
        {
            // Stops at the first failure, leaving later hotkeys with their old values.
            for (int i = 0; i < Count; i++)
                if (!Hotkeys[i].Reset())
                {
                    return false;
                }
            return true;
        }

        /// <summary>
        /// Save hotkeys to the file 'Hotkeys.dat'
        /// </summary>
        /// <returns>Returns 'True without errors', else 'False'</returns>
        public bool Write()
        {
            // File layout: one byte count, then 4 bits per set hotkey (Ctrl, Shift, Alt, Win)
            // packed into bytes, then for each set hotkey its name and key code byte. Read depends
            // on exactly this order.
            using (BinaryWriter bw = Data.BW)
            {
                return Try.Write(bw, () =>
                {
                    int countHotkeys = CountHotkeysSet();
                    // Convert.ToByte throws above 255, so at most 255 set hotkeys can be saved.
                    bw.Write(Convert.ToByte(countHotkeys));
                    if (countHotkeys > 0)
                    {
                        // Example: 3 set hotkeys need 12 bits, stored as 2 bytes.
                        BitArray modKeys = new BitArray(countHotkeys * 4);
                        // i advances only for set hotkeys, so the bits line up with the name
                        // entries written below.
                        for (int h = 0, i = 0; h < Count; h++)
                            if (Hotkeys[h].GotKeys)
                            {
                                modKeys[i++] = Hotkeys[h].Ctrl;
                                modKeys[i++] = Hotkeys[h].Shift;
                                modKeys[i++] = Hotkeys[h].Alt;
                                modKeys[i++] = Hotkeys[h].Win;
                            }
                        bw.Write(Data.ToBytes(modKeys));

                        for (int i = 0; i < Count; i++)
                            if (Hotkeys[i].GotKeys)
                            {
                                bw.Write(Hotkeys[i].Name);
                                // Key codes above 255 make Convert.ToByte throw; modifier flags
                                // are kept in the bits, not in this byte.
                                bw.Write(Convert.ToByte(Hotkeys[i].KeyCode));
                            }
                    }
                }, Sett.File("Hotkeys.dat", true, false), true, 0, false, 4, null, EncryptionType.None, null, false);
            }
        }

        /// <summary>
        /// Read hotkeys from the file 'Hotkeys.dat'
        /// </summary>
        /// <param name="silent">Determines whether or not to show errors</param>
        /// <returns>Returns 'True' without errors, else 'False'</returns>
        public bool Read(bool silent)
        {
            //First set all hotkeys to default (https://msdn.microsoft.com/en-us/library/windows/desktop/dd375731(v=vs.85).aspx)
            ResetHotkeys();

            // Every hotkey was cleared first, so entries missing from the file stay empty.
            using (BinaryReader br = BR(Sett.File("Hotkeys.dat", true, false), out int fileCode, 0u, silent, null, null))
            {
                // Entries are only parsed when the file opened with code 0.
                if (fileCode == 0)
                {
                    int countHotkeys = br.ReadByte();
                    // Rounds the bit count up to whole bytes: 3 hotkeys give 12 bits, (12 + 7) / 8
                    // = 2 bytes.
                    int countBytes = ((countHotkeys * 4) + 7) / 8;

                    BitArray modKeys = new BitArray(br.ReadBytes(countBytes));
                    for (int h = 0, i = 0; h < countHotkeys; h++)
                    {
                        // Entries are matched by name, so saved entries for names no longer passed
                        // to the constructor are skipped.
                        if (Get(br.ReadString(), out Hotkey hk))
                        {
                            hk.Ctrl = modKeys[i++];
                            hk.Shift = modKeys[i++];
                            hk.Alt = modKeys[i++];
                            hk.Win = modKeys[i++];
                            hk.KeyCode = (Keys)br.ReadByte();
                            // A failed registration is not reported here; the hotkey keeps its
                            // loaded values.
                            hk.Register();
                        }
                        else
                        {
                            // An unknown name still consumes its 4 bits and key byte so the next
                            // entries stay aligned.
                            i += 4;
                            br.ReadByte();
                        }
                    }
                }

                // The result depends on the file code, not on how many hotkeys registered.
                return FileHasData(fileCode);
            }
        }

        /// <summary>
        /// Return the keys that the user seleted when registering the hotkey. If hotkey is not registered with the system, "Not available" if showNotAvaialbe is true.
        /// Will print the hotkey in the format it is registered as. Modifiers will go first, then the actual key. if no modifiers, only the key is printed. 
        /// Example: Ctrl + C, Alt + Shift + L, K.
        /// </summary>
        /// <param name="name">Hotkey name</param>
        /// <param name="showNotAvailable">If hotkey not available, if true will write "Not available", else returns an empty string</param>
        /// <returns></returns>
        public string Status(string name, bool showNotAvailable=true)
        {
            // An unknown name always gives an empty string, whatever showNotAvailable is.
            return Get(name, out Hotkey hk) ? hk.Status(showNotAvailable) : Str.Empty;
        }//Status ---
        
        /// <summary>
        /// Return the keys that the user seleted when registering the hotkey. If hotkey is not registered with the system, "Not available" if showNotAvaialbe is true.
        /// Will print the hotkey in the format it is registered as. Modifiers will go first, then the actual key. if no modifiers, only the key is printed. 
        /// Example: Ctrl + C, Alt + Shift + L, K.
        /// </summary>
        /// <param name="index">Hotkeys index</param>
        /// <param name="showNotAvailable">If hotkey not available, if true will write "Not available", else returns an empty string</param>
        /// <returns></returns>
        public string Status(int index, bool showNotAvailable = true)
        {
            return Hotkeys[index].Status(showNotAvailable);
        }//Status ---

        /// <summary>
        /// Determines if the hotkey button(s) is down
        /// </summary>
        /// <param name="name">Hotkeys name</param>
        /// <returns>Returns 'True' if the correct combination of buttons are pressed and hotkey is registered, else 'False'</returns>
        public bool IsPressed(string name)
        {
            // An unknown name counts as not pressed.
            return Get(name, out Hotkey hk) && hk.IsPressed;
        }

        /// <summary>
        /// Determines if the hotkey button(s) is down
        /// </summary>
        /// <param name="index">Hotkeys index</param>
        /// <returns>Returns 'True' if the correct combination of buttons are pressed and hotkey is registered, else 'False'</returns>
        public bool IsPressed(int index)
        {
            return Hotkeys[index].IsPressed;
        }
    }//Clas end
}
