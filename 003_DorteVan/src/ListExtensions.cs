/*
 * Clone returns a new list with each item's Clone result cast back to T, in the same order and
 * count as the source. How deep each copy goes depends on T's Clone; a null item throws, and a
 * null list throws from Select.
 */
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Runtime.Serialization.Json;
using System.Windows.Interop;
using System.Net.Cache;
using System.Data.SQLite;
using System.Collections;
using System.Web;
using System.Web.Script.Serialization;
using System.Speech.Synthesis;
using System.Collections.Concurrent;
using System.Web.Configuration;
using System.Timers;
using System.Security.Cryptography;
using System.Windows.Media.TextFormatting;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Management;
using System.Xml.XPath;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32.SafeHandles;
namespace DorteVan
{
    internal static class ListExtensions
    {
        public static IList<T> Clone<T>(this IList<T> listToClone) where T : ICloneable
        {
            return listToClone.Select(item => (T)item.Clone()).ToList();
        }
    }
}
