using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Office.Core;

namespace RibbonAccessibility
{
    /// <summary>The state bits of an accessible object (oleacc STATE_SYSTEM_*).</summary>
    [Flags]
    public enum MSAAStateConstants
    {
        STATE_SYSTEM_NORMAL = 0,
        STATE_SYSTEM_INVISIBLE = 0x8000
    }

    /// <summary>
    /// Walks a window's accessibility tree (oleacc) to find the host's ribbon tabs by name and role.
    /// </summary>
    public class MSAAHelper
    {
        private static Guid IID_IAccessible = new Guid("618736E0-3C3D-11CF-810C-00AA00389B71");

        public static IAccessible GetAccessibleObjectFromHandle(IntPtr hwnd)
        {
            return (IAccessible)NativeMethods.AccessibleObjectFromWindow(hwnd, 0, ref IID_IAccessible);
        }

        public static IAccessible[] GetAccessibleChildren(IAccessible objAccessible)
        {
            if (objAccessible == null)
                return new IAccessible[0];
            object[] larrChildren = new object[objAccessible.accChildCount];
            int lintObtained = 0;
            NativeMethods.AccessibleChildren(objAccessible, 0, larrChildren.Length, larrChildren, ref lintObtained);
            return larrChildren.Take(lintObtained).OfType<IAccessible>().ToArray();
        }

        public static string GetRoleText(IAccessible objAccessible)
        {
            StringBuilder lobjText = new StringBuilder(256);
            NativeMethods.GetRoleText(Convert.ToUInt32(objAccessible.get_accRole(0)), lobjText, (uint)lobjText.Capacity);
            return lobjText.ToString();
        }

        /// <summary>The names of the set state bits, joined with commas.</summary>
        public static string GetStateText(MSAAStateConstants stateBits)
        {
            List<string> lobjNames = new List<string>();
            for (int lintBit = 0; lintBit < 31; lintBit++)
            {
                if (((int)stateBits & (1 << lintBit)) != 0)
                {
                    StringBuilder lobjText = new StringBuilder(256);
                    NativeMethods.GetStateText((MSAAStateConstants)(1 << lintBit), lobjText, (uint)lobjText.Capacity);
                    lobjNames.Add(lobjText.ToString());
                }
            }
            return string.Join(",", lobjNames);
        }

        /// <summary>
        /// The first object below the parent, depth first, whose name matches and whose role text is
        /// the given one; invisible objects and their children are skipped when ignoreInvisible is set.
        /// </summary>
        public static IAccessible GetAccessibleObjectByNameAndRole(IAccessible objParent, Regex objName, string strRole, bool ignoreInvisible)
        {
            foreach (IAccessible lobjChild in GetAccessibleChildren(objParent))
            {
                if (ignoreInvisible && ((int)lobjChild.get_accState(0) & (int)MSAAStateConstants.STATE_SYSTEM_INVISIBLE) != 0)
                    continue;
                if (objName.IsMatch(lobjChild[0] ?? string.Empty) && GetRoleText(lobjChild) == strRole)
                    return lobjChild;
                IAccessible lobjFound = GetAccessibleObjectByNameAndRole(lobjChild, objName, strRole, ignoreInvisible);
                if (lobjFound != null)
                    return lobjFound;
            }
            return null;
        }
    }
}
