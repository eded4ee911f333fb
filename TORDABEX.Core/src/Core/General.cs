using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TORDABEX.Common;

namespace TORDABEX.Core
{

    public class Listable<T> : List<T>
    {

        public Listable(params T[] items)
        {
            AddRange(items);
        }

    }
    /// <summary>
    /// A list mirrored to a JSON file. A file that does not exist is created from the empty list.
    /// Constructor errors are swallowed, so a bad path leaves Items empty; a file that exists but
    /// cannot be read throws, so that a later Save cannot overwrite it.
    /// </summary>
    public class Fileable<T>
    {
        public List<T> Items = new List<T>();
        public string FileName = "";
        public Fileable(string jsonfile, bool relativefile = false)
        {
            try
            {

                if (relativefile) FileName = Globals.RelativeFile(jsonfile);
                else FileName = jsonfile;

                if (!Reload() && File.Exists(FileName)) throw new InvalidDataException("Cannot read " + FileName);
            }
            catch (Exception) when (!File.Exists(FileName))
            {

            }
        }

        public void Save()
        {
            var json = Globals.JsonFrom(Items);
            System.IO.File.WriteAllText(FileName, json);
        }

        public bool Reload()
        {
            try
            {
                // Saving first means a missing file turns into an empty JSON list instead of
                // causing a read error.
                if (!File.Exists(FileName)) { Save(); }
                var json = File.ReadAllText(FileName);
                Items = Globals.JsonListOf<T>(json);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

    }

    /// <summary>
    /// Translated strings keyed by KeyBase and culture, loaded from filename as given.
    /// </summary>
    public class Literals : Fileable<Literal>
    {
        public Literals(string filename) : base(filename) { }

        public string Get(string keybase)
        {
            // The key match ignores case, and the culture must match the current culture name
            // exactly. On a miss the key itself is returned.
            var lit = Items.Where(q => q.Culture.Name == CultureInfo.CurrentCulture.Name && q.KeyBase.ToLower() == keybase.ToLower()).FirstOrDefault();
            if (lit != null)
            {
                return lit.Value;
            }
            return keybase;
        }

        /// <summary>
        /// A null culture stands for the current culture. The key match here is case-sensitive,
        /// unlike Get. Changes stay in memory until Save.
        /// </summary>
        public void Set(string keybase, CultureInfo culture, string value)
        {
            var lit = Items.Where(q => q.Culture.Name == (culture ?? CultureInfo.CurrentCulture).Name && q.KeyBase == keybase).FirstOrDefault();
            if (lit != null)
            {
                lit.Value = value;
            }
            else Items.Add(new Literal
            {
                Value = value,
                Culture = culture ?? CultureInfo.CurrentCulture,
                KeyBase = keybase
            });
        }


        public static readonly CultureInfo English = CultureInfo.GetCultureInfo("en-GB");
        public static readonly CultureInfo Español = CultureInfo.GetCultureInfo("es-ES");
        public static readonly CultureInfo French = CultureInfo.GetCultureInfo("fr-FR");
        public static readonly CultureInfo Euskara = CultureInfo.GetCultureInfo("eu-ES");
        public static readonly CultureInfo Catala = CultureInfo.GetCultureInfo("ca-ES");

    }
    [Serializable]
    public class Literal
    {
        public string KeyBase;
        public string Value;
        public CultureInfo Culture;

    }
}
