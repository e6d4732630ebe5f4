using System;
using Microsoft.Win32; //for registry access

namespace RingMyBell
{
    /// <summary>
    /// Utility to dispatch ringtones.
    /// </summary>
    public class Ringtone
    {
        //Returns the type of the ringtone this application creates for the file given.
        public static string getFileType(string extension)
        {
            // The extension must include the leading dot, as in ".mp3". Its default value names
            // the file type key that holds the shell settings.
            RegistryKey extensionKey;

            //open the registry key for the extension given eg. mp3, wav, midi, etc
            extensionKey = Registry.ClassesRoot.OpenSubKey(extension);

            if (extensionKey == null)
                throw (new Exception(extension + " 과 연관된 파일형식이 없습니다"));

            //An application must always be associated with the file  
            string fileType = (string)extensionKey.GetValue("");
            extensionKey.Close();
            
            // A missing key and a key with no default value raise the same exception, so callers
            // never get null.
            if (fileType == null)
                throw (new Exception(extension + " 과 연관된 파일형식이 없습니다"));
            else
                return fileType;                   
        }

        public static string getCurrentRingTone()
        {
            const string sound = "Sound";
            string val = null;

            //RingTones are stored in HKCU\ControlPanel\Sounds\RingTone*
            RegistryKey RingToneKey = 
                Registry.CurrentUser.OpenSubKey("ControlPanel\\Sounds\\RingTone0");
            // Returns null when the RingTone0 key or its Sound value is absent.
            if (RingToneKey == null) return null;
            val = (string)RingToneKey.GetValue(sound);
            RingToneKey.Close();
            return val;
        }

        public static void setCurrentRingTone(String NewTone)
        {
            const string sound = "Sound";
            //RingTones are stored in HKCU\ControlPanel\Sounds\RingTone*
            RegistryKey RingToneKey = 
                Registry.CurrentUser.OpenSubKey("ControlPanel\\Sounds\\RingTone0", true);
            // Only RingTone0 is changed. If that key is missing, the call does nothing and reports
            // nothing.
            if (RingToneKey == null)
                return;
            RingToneKey.SetValue(sound, NewTone);
            RingToneKey.Close();
        }

        public static string getCurrentMp3()
        {
            RegistryKey CurrentMp3Key;
            string val = null;

            // The default value of HKCR\.mp3 names the file type that currently handles mp3 files.
            CurrentMp3Key = Registry.ClassesRoot.OpenSubKey(".mp3");
            if (CurrentMp3Key == null) return null;

            val = (string)CurrentMp3Key.GetValue("");
            CurrentMp3Key.Close();
            return val;
        }

        public static void setCurrentMp3(string NewVal)
        {
            RegistryKey CurrentMp3Key;
            CurrentMp3Key = Registry.ClassesRoot.OpenSubKey(".mp3", true);
            // If the .mp3 key does not exist, the association is left unchanged.
            if (CurrentMp3Key == null) return;

            CurrentMp3Key.SetValue("", NewVal);
            CurrentMp3Key.Close();
        }

        public static bool hasContextMenuHandlerFor(string extension)
        {
            string contextMenuClsid = @"\Shellex\ContextMenuHandlers\{E88B4A18-6F77-4bb6-8E0D-DCD4B1F8F1DA}";
            
            // getFileType throws for an extension with no file type, so this method throws instead
            // of returning false.
            String fileType = getFileType(extension);

            RegistryKey fileTypeKey;
            // Registry key names are case-insensitive, so this path also finds the
            // "ContextMenuhandlers" key written by addContextMenuHandlerFor.
            fileTypeKey = Registry.ClassesRoot.OpenSubKey(fileType + contextMenuClsid);

            if (fileTypeKey == null)
                return false; // We couldn't open it so it isn't there. 
            else
            {
                fileTypeKey.Close();
                return true;
            }
        }

        /// <summary>
        /// Each level is opened or else created. Calling this again on a type that already has the
        /// entry only rewrites its label.
        /// </summary>
        public static void addContextMenuHandlerFor(string extension)
        {
            string _shellex = "Shellex";
            string _contextMenuHandlers = "ContextMenuhandlers";
            string _contextMenu = "{E88B4A18-6F77-4bb6-8E0D-DCD4B1F8F1DA}";
            //HKEY_CLASSES_ROOT\type\Shellex\ContextMenuHandlers\(THIS APP'S CLSID).

            String fileType = getFileType(extension);
            RegistryKey fileTypeKey;
            RegistryKey shellexKey;
            RegistryKey contextMenuHandlersKey;
            RegistryKey contextMenuKey;

            //open the registry key
            fileTypeKey = Registry.ClassesRoot.OpenSubKey(fileType, true);
            if (fileTypeKey == null) throw (new Exception(extension + " 과 연관된 파일형식이 없습니다"));
            
            //look up or create shellex key.
            shellexKey = fileTypeKey.OpenSubKey(_shellex, true);
            if (shellexKey == null)
                shellexKey = fileTypeKey.CreateSubKey(_shellex);

            //look up or create ContextMenuHandler key
            contextMenuHandlersKey = shellexKey.OpenSubKey(_contextMenuHandlers, true);
            if (contextMenuHandlersKey == null)
                contextMenuHandlersKey = shellexKey.CreateSubKey(_contextMenuHandlers);
            
            //look up or create CLSID of Context Menu Handler for this app.
            contextMenuKey = contextMenuHandlersKey.OpenSubKey(_contextMenu, true);
            if (contextMenuKey == null)
                contextMenuKey = contextMenuHandlersKey.CreateSubKey(_contextMenu);

            // The handler key's default value is the menu label.
            contextMenuKey.SetValue("", "벨소리");

            //flush to make sure it is written.
            contextMenuKey.Flush();
            // Keys are flushed and closed innermost first, each child before its parent.
            contextMenuKey.Close();
            contextMenuHandlersKey.Flush();
            contextMenuHandlersKey.Close();
            shellexKey.Flush();
            shellexKey.Close();
            fileTypeKey.Flush();
            fileTypeKey.Close();
        }

        public static void removeContextMenuHandlerFor(string extension)
        {
            string _shellex = "Shellex";
            string _contextMenuHandlers = "ContextMenuhandlers";
            string _contextMenu = "{E88B4A18-6F77-4bb6-8E0D-DCD4B1F8F1DA}";

            // This throws for an unassociated extension, while each later missing key just returns
            // silently.
            String fileType = getFileType(extension);
            RegistryKey fileTypeKey;
            RegistryKey shellexKey;
            RegistryKey contextMenuHandlersKey;

            //open the registry key
            fileTypeKey = Registry.ClassesRoot.OpenSubKey(fileType, true);
            if (fileTypeKey == null) 
                return;

            //look up shellex key.
            shellexKey = fileTypeKey.OpenSubKey(_shellex, true);
            if (shellexKey == null) { fileTypeKey.Close(); return; }

            //look up ContextMenuHandler key
            contextMenuHandlersKey = shellexKey.OpenSubKey(_contextMenuHandlers, true);
            if (contextMenuHandlersKey == null) { shellexKey.Close(); fileTypeKey.Close(); return; }
                        
            // Like a missing key above, an entry that was never added is no error; the keys are closed.
            contextMenuHandlersKey.DeleteSubKey(_contextMenu, false);

            //flush to make sure it is written.
            contextMenuHandlersKey.Flush();
            contextMenuHandlersKey.Close();
            shellexKey.Flush();
            shellexKey.Close();
            fileTypeKey.Flush();
            fileTypeKey.Close();
        }
    }
}
