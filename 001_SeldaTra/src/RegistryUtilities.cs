using Microsoft.Win32;

namespace SeldaTra
{
    /// <summary>
    /// None of these methods close the keys they open or create.
    /// </summary>
    public class RegistryUtilities
    {
        //To Simulate a Rename we are simply coping a key to a new name and deleting the old Key
        public static bool RenameSubKey(RegistryKey parentKey, string subKeyName, string newSubKeyName)
        {
            // Copies fully before deleting. If the copy throws, the source is left in place, but a
            // partial destination may remain. If newSubKeyName already exists, the copy merges
            // into it.
            if (string.Equals(subKeyName, newSubKeyName, System.StringComparison.OrdinalIgnoreCase))
                return true;
            CopyKey(parentKey, subKeyName, newSubKeyName);
            // Throws if the source key does not exist.
            parentKey.DeleteSubKeyTree(subKeyName);
            return true;
        }


        //Will copy a key and everything that is underneath it to a new Key.
        //Works great for moving a key from one parent to another.  
        public static bool CopyKey(RegistryKey parentKey, string keyNameToCopy, string newKeyName)
        {
            //Create new key name if it doesnt exist - it will be an empty key
            RegistryKey destinationKey = parentKey.CreateSubKey(newKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree);
            //Open the source key we are copying from
            RegistryKey sourceKey = parentKey.OpenSubKey(keyNameToCopy, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.FullControl);
            //Do the recursive copy
            RecurseCopyKey(sourceKey, destinationKey);
            // Always returns true; failures surface only as exceptions. If keyNameToCopy is
            // missing, sourceKey is null and the recursion throws after the destination key has
            // already been created.
            return true;
        }

        //Function recursively copies all subkeys and values.
        private static void RecurseCopyKey(RegistryKey sourceKey, RegistryKey destinationKey)
        {
            //copy all the values 
            foreach (string valueName in sourceKey.GetValueNames())
            {
                // REG_EXPAND_SZ strings are read without expanding environment variable references,
                // so the copied value keeps its original text along with the ExpandString kind.
                object objValue = sourceKey.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                RegistryValueKind valKind = sourceKey.GetValueKind(valueName);
                // Passing the original kind keeps types such as DWord and MultiString from being
                // coerced into strings.
                destinationKey.SetValue(valueName, objValue, valKind);
            }

            //For Each subKey 
            //Create a new subKey on destination 
            //Call myself 
            foreach (string sourceSubKeyName in sourceKey.GetSubKeyNames())
            {
                // Requests full control on every subkey, so any subkey without that right stops
                // the whole copy partway through.
                RegistryKey sourceSubKey = sourceKey.OpenSubKey(sourceSubKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.FullControl);
                RegistryKey destSubKey = destinationKey.CreateSubKey(sourceSubKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree);
                RecurseCopyKey(sourceSubKey, destSubKey);
            }
        }
    }
}
