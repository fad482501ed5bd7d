/*
 * Declares P/Invoke entry points into oleacc.dll, the Active Accessibility library. They get a
 * window's accessible object, list its children, and turn role and state values into text.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RibbonAccessibility
{
    class NativeMethods
    {
        /// <summary>
        /// SizeParamIndex = 4 makes the marshaler take the returned array's length from pcObtained.
        /// </summary>
        [DllImport("oleacc.dll", EntryPoint = "AccessibleChildren", CharSet = CharSet.Auto, SetLastError = true)]

        public static extern int AccessibleChildren(
           Microsoft.Office.Core.IAccessible paccContainer, int iChildStart,
           int cChildren, [Out][MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] object[] rgvarChildren,
           ref int pcObtained);

        /// <summary>
        /// PreserveSig = false turns a failing HRESULT into an exception and returns the output
        /// object directly.
        /// </summary>
        [DllImport("oleacc.dll", EntryPoint = "AccessibleObjectFromWindow", CharSet = CharSet.Auto, SetLastError = true, PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public static extern object AccessibleObjectFromWindow(
            IntPtr hwnd, uint id, ref Guid iid);

        [DllImport("oleacc.dll", EntryPoint = "GetRoleText", CharSet = CharSet.Auto, SetLastError = true)]

        public static extern uint GetRoleText(uint dwRole, [Out] StringBuilder lpszRole, uint cchRoleMax);


        [DllImport("oleacc.dll", EntryPoint = "GetStateText", CharSet = CharSet.Auto, SetLastError = true)]

        public static extern uint GetStateText(MSAAStateConstants dwStateBit, [Out] StringBuilder lpszStateBit, uint cchStateBitMax);
    }
}
