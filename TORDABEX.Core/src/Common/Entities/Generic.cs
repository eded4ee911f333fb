using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace TORDABEX.Common.Entities
{
    /// <summary>
    /// Generic Dictionary that can be converted to JSON easyly
    /// </summary>
    public class Generic : Dictionary<string, object>
    {

        /// <summary>
        /// Bytes of the JSON
        /// </summary>
        public byte[] Bytes
        {
            // UTF-8, so accented and other non-ASCII characters keep their bytes.
            get
            {
                return Encoding.UTF8.GetBytes(this.ToJson());
            }
        }


        /// <summary>
        /// Basic constructor
        /// </summary>
        public Generic() : base()
        {

        }

        /// <summary>
        /// Inheritance from generic object merging two objects
        /// </summary>
        /// <param name="masters">The generic masters to merge</param>
        /// <returns></returns>
        public Generic InheritsFrom(Generic masters)
        {
            // Builds a new Generic and leaves this instance and the masters unchanged. Non-empty
            // child Generics are neither copied nor merged, so they are dropped from the result.
            Generic outvalue = new Generic();

            foreach (var value in this)
            {
                // Only an exact Generic counts as a reference here; a null value is copied as it is.
                if (value.Value?.GetType() == typeof(Generic))
                {
                    // An empty child Generic acts as a placeholder: its content is taken from the
                    // masters entry with the same key, matched case-insensitively through Get.
                    if (((Generic)value.Value).Values.Count == 0)
                    {
                        // The masters must hold a Generic under that key. A missing key gives null
                        // and Clone throws; a value of another type makes the cast throw.
                        Generic inherited = ((Generic)masters.Get(value.Key)).Clone();
                        // The copied master is resolved against the masters again, so placeholders
                        // inside it are expanded too. A placeholder that leads back to itself
                        // recurses without end.
                        inherited = inherited.InheritsFrom(masters);
                        // The resolved entries are copied flat into the result in place of the
                        // placeholder key, not nested under it. With this = {a:{}} and masters =
                        // {a:{x:1}}, the result is {x:1}.
                        foreach (var item in inherited)
                        {
                            outvalue.Add(item.Key, item.Value);
                        }
                    }
                }
                else
                {
                    outvalue.Add(value.Key, value.Value);
                }
            }

            return outvalue;
        }


        /// <summary>
        /// Creates a generic from a JSON
        /// </summary>
        /// <param name="jsoninput">The source JSON</param>
        public static Generic FromJson(string jsoninput)
        {
            // Every failure is swallowed: the catch only writes to the console, and the caller
            // gets whatever was added before the error, possibly an empty Generic.
            Generic outgo = new Generic();
            try
            {
                if (jsoninput == null)
                    return new Generic();
                // Newtonsoft leaves nested values as JObject and JArray inside an object
                // dictionary; the loop below turns them into Generic and List<object>.
                var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsoninput);
                if (data == null) return outgo;
                foreach (var item in data)
                {
                    if (item.Value == null)
                    {
                        outgo.Add(item.Key, null);
                    }
                    else if (item.Value.GetType().Name.ToLower() == "jobject")
                    {
                        // Nested objects are parsed again from their own JSON text, so each level
                        // becomes a Generic of its own.
                        var childData = FromJson(item.Value.ToString());
                        outgo.Add(item.Key, childData);
                    }
                    else if (item.Value.GetType().Name.ToLower() == "jarray")
                    {
                        // Only objects directly inside the array become Generic. Nested arrays
                        // stay as whatever ToObject<List<object>> gives for them.
                        var childData = ((JArray)item.Value).ToObject<List<object>>();
                        var push = new List<object>();
                        foreach (var arritem in childData)
                        {
                            // A null array element is kept as null.
                            if (arritem?.GetType().Name.ToLower() == "jobject")
                            {
                                push.Add(FromJson(arritem.ToString()));
                            }
                            else
                            {
                                push.Add(arritem);
                            }
                        }
                        outgo.Add(item.Key, push);
                    }
                    else
                    {
                        outgo.Add(item.Key, item.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return outgo;

        }


        /// <summary>
        /// Rearranges the generic to move first items and set the dictionary ordered properly
        /// </summary>
        public Generic ReArrange()
        {
            var newone = new Generic();
            foreach (var item in this)
            {
                // The first pass copies scalar and null values so they come before all nested values
                // when the result is enumerated.
                if (item.Value == null || !item.Value.GetType().Equals(typeof(Generic)) && !item.Value.GetType().Name.StartsWith("List"))
                {
                    newone.Add(item.Key, item.Value);
                }

            }
            // The second pass adds child Generics, reordered recursively, and lists, keeping their
            // relative order. Lists are passed on as they are, not reordered.
            foreach (var item in this)
            {
                if (item.Value == null) continue;
                if (item.Value.GetType().Equals(typeof(Generic)))
                {
                    var value = ((Generic)item.Value).ReArrange();
                    newone.Add(item.Key, value);
                }
                else if (item.Value.GetType().Name.StartsWith("List"))
                {
                    newone.Add(item.Key, item.Value);
                }

            }
            return newone;

        }

        /// <summary>
        /// Adds a value, replacing any previous value under the same key or its lowercase form
        /// </summary>
        /// <param name="key">The key to add</param>
        /// <param name="value">The value to store</param>
        /// <returns>The same generic object</returns>
        public new Generic Add(string key, object value)
        {
            // Replaces any value under the exact key and under its lowercase form, so "Name"
            // overwrites "name". Other casings such as "NAME" are not removed.
            if (ContainsKey(key)) Remove(key);
            if (ContainsKey(key.ToLower())) Remove(key.ToLower());
            base.Add(key, value);
            return this;
        }

        /// <summary>
        /// Getter of generic object from a key, returning a default value when not finding it.
        /// </summary>
        /// <param name="key">The key to find in the dictionary, the last part</param>
        /// <param name="bydef">A default value in case of not find the key</param>
        /// <returns>The existing value or the default wether theres no value</returns>
        public object Get(string key, object bydef = null)
        {
            object outvalue = bydef;
            // The first key that matches case-insensitively wins. The checks below only run when
            // no key matches at all, and then always return the default.
            var same = Keys.Where(s => s.ToLower() == key.ToLower()).FirstOrDefault();
            if(same != null)
            {
                return this[same];
            }
            if (!ContainsKey(key) && !ContainsKey(key.ToLower()))
            {
                return outvalue;
            }
            else if (ContainsKey(key))
                return this[key];
            else
                return this[key.ToLower()];
        }

        /// <summary>
        /// Getter of a object with a key, and insert a default instance of the casted object
        /// </summary>
        /// <typeparam name="T">The type to be casted</typeparam>
        /// <param name="key">The key to find in the dictionary, the last part</param>
        /// <returns>An object</returns>
        public T Get<T>(string key) where T : new()
        {
            // A KeyValuePair is a struct, so FirstOrDefault yields default(KeyValuePair) when no
            // key matches; that is what the next check compares against.
            var exists = this.Where(s => s.Key.ToLower() == key.ToLower()).FirstOrDefault();
            dynamic outvalue = default(T);

            if (exists.Equals(default(KeyValuePair<string, object>)))
            {
                // A missing key is created with a new T as a side effect, so reading a missing key
                // changes this instance.
                Add(key, new T());
            }
            try
            {
                outvalue = Get(key);
                // The stored value is converted to T, so a JSON number (a long) reads as an int; a
                // value that cannot be converted sends the call to the catch.
                outvalue = Convert.ChangeType(outvalue, typeof(T));
                return outvalue;
            }
            catch
            {
                return default(T);
            };



        }

        /// <summary>
        /// Clones a generic
        /// </summary>
        public Generic Clone()
        {
            // Shallow copy: nested Generics and lists are shared with the original; only JArray
            // values are turned into new lists by Of.
            return Generic.Of(this.ToDictionary(entry => entry.Key, entry => entry.Value));
        }

        /// <summary>
        /// Gets an object from a dictionary with string and dynamic keysvalues
        /// </summary>
        /// <param name="input">The object to get</param>
        internal static Generic Of(Generic input)
        {
            return Generic.Of(input.ToDictionary(entry => entry.Key, entry => entry.Value));
        }

        /// <summary>
        /// Gets an object from a dictionary with string and dynamic keysvalues
        /// </summary>
        /// <param name="dictionary">The object to get</param>
        public static Generic Of(Dictionary<string, object> dictionary)
        {
            Generic generic = new Generic();
            if (dictionary == null)
                return generic;
            foreach (KeyValuePair<string, object> par in dictionary)
                generic.Add(par.Key, FromPar(par));
            return generic;
        }

        /// <summary>
        /// Selectr the right value from a key part
        /// </summary>
        /// <param name="par">A key value pair</param>
        private static object FromPar(KeyValuePair<string, object> par)
        {
            if (par.Value == null)
                return null;
            var parkey = par.Key;
            // Raw JArray values, such as those left by DeserializeObject, are turned into plain
            // lists. Any other value is kept as it is.
            if (par.Value.GetType().Name.ToLower().StartsWith("jarray"))
            {
                return ListOf((Newtonsoft.Json.Linq.JArray)par.Value);
            }
            return par.Value;
        }


        /// <summary>
        /// Gets a <typeparamref name="List"/> based on a JArray from NewtonSoft
        /// </summary>
        /// <param name="items">The items to be daisy-chained</param>
        public static List<object> ListOf(Newtonsoft.Json.Linq.JArray items)
        {
            var outvalue = new List<object>();
            {
                foreach (var item in items)
                {
                    // JToken.Type gives a JTokenType name such as "Array" or "Object". These
                    // prefixes are compared against those names; unmatched tokens fall through to
                    // ToObject<object>.
                    if (item.Type.ToString().ToLower().StartsWith("jarray"))
                    {
                        outvalue.Add(ListOf((Newtonsoft.Json.Linq.JArray)item));
                    }
                    else if (item.Type.ToString().ToLower().StartsWith("dictionary"))
                    {
                        outvalue.Add(Generic.Of(item.ToObject<Dictionary<string, object>>()));
                    }
                    else
                    {
                        outvalue.Add(item.ToObject<object>());
                    }
                }
            }
            return outvalue;
        }


        /// <summary>
        /// Makes the generic dictionary base to extend another generic
        /// </summary>
        public Dictionary<string, T> ToBase<T>()
        {
            // Keys are lowercased. Two keys that differ only by casing throw a duplicate-key
            // error, and a value not of type T throws on the cast.
            return this.ToDictionary(entry => entry.Key.ToLower(), entry => (T)entry.Value);
        }

        /// <summary>
        /// Makes the generic dictionary base to extend another generic
        /// </summary>
        public Dictionary<string, object> ToBase()
        {
            return this.ToDictionary(entry => entry.Key, entry => entry.Value);
        }

        /// <summary>
        /// Returns a JSON-sttring object with the current amsEntity
        /// </summary>
        public string ToJson()
        {
            // Serialization goes through a plain Dictionary copy, so the JSON is a normal object
            // keyed by the stored keys.
            return JsonConvert.SerializeObject(this.ToBase());
        }

        /// <summary>
        /// Find a node by object strict reference and returns its key path
        /// </summary>
        public string PathOf(object node, bool strictequals = true)
        {
            string possible = "";
            // Paths use '|' between keys and "key[n]" for list positions, for example "a|b[2]|c".
            // The root itself is "this". An empty string means the node was not found.
            if (this.Equals(node))
            {
                return "this";
            }
            foreach (var item in this)
            {

                // The foreach item is a KeyValuePair, so this matches when the node is an equal
                // pair; Equals compares key and value.
                if (item.Equals(node))
                    return item.Key;
                // Loose matching is used only at this level. Nested calls use strict matching
                // because strictequals is not passed on.
                if (!strictequals && Similars(item, node))
                {
                    return possible = item.Key;
                }
                if (item.Value?.GetType() == typeof(Generic))
                {
                    if (item.Value.Equals(node))
                    {
                        return item.Key;
                    }
                    // The first match found in enumeration order is returned, depth first.
                    var processed = ((Generic)item.Value).PathOf(node);
                    if (processed != "")
                    {
                        return item.Key + "|" + processed;
                    }
                }
                else if (item.Value != null && item.Value.GetType().Name.ToLower().StartsWith("list"))
                {

                    var value = PathOfList(item, node);

                    if (value.ToString() != "")
                    {
                        return value;
                    }

                }
            }
            return possible;
        }

        /// <summary>
        /// Two pairs are similar when their keys are equal and either both values are Generics and
        /// every key of the node's value also exists in the other, or both values are the same
        /// reference.
        /// </summary>
        private bool Similars(KeyValuePair<string, object> x, object node)
        {
            if (node.GetType() == typeof(KeyValuePair<string, object>))
            {
                var pair = (KeyValuePair<string, object>)node;
                if (pair.Key == x.Key)
                {
                    if(pair.Value?.GetType() == x.Value?.GetType())
                    {
                        if (pair.Value.GetType() == typeof(Generic))
                        {
                            var pairvalue = (Generic)pair.Value;
                            bool containsall = pairvalue.All(a => ((Generic)x.Value).ContainsKey(a.Key));
                            if (containsall)
                                return true;
                            return false;
                        }
                    }
                    // The == here compares objects by reference, so boxed numbers or strings with
                    // equal content do not count as equal.
                    return pair.Value == x.Value;
                }
                    
            }
            return false;

        }
        /// <summary>
        /// finds the path of a generic object in a list.
        /// </summary>
        /// <param name="x">node parent</param>
        /// <param name="node">node to find</param>
        public string PathOfList(dynamic x, object node)
        {
            int count = 0;
            object fromx = null;
            if (node?.GetType() == typeof(KeyValuePair<string, object>))
            {
                fromx = ((KeyValuePair<string, object>)node).Value;
            }
            // The dynamic parameter x must expose Key and Value; Value must be enumerable.
            foreach (var item in (System.Collections.IEnumerable)x.Value)
            {
                // When the node is a pair, its value can also be found directly as a list element.
                if (item != null && (item.Equals(node) || item.Equals(fromx)))
                {
                    return $"{x.Key}[{count}]";
                }
                if (item?.GetType() == typeof(Generic))
                {
                    var deeper = ((Generic)item).PathOf(node);
                    if (deeper != "")
                    {
                        return $"{x.Key}[{count}]|{deeper}";
                    }
                }
                // For a nested list the call below receives a list with no Key; the dynamic access
                // on Key fails at run time.
                if (item != null && item.GetType().Name.ToLower().StartsWith("list"))
                {
                    var deeper = PathOfList(item, node);
                    if (deeper != "")
                    {
                        return $"{x.Key}[{count}]|{deeper}";
                    }
                }
                count += 1;
            }
            return "";


        }



        /// <summary>
        /// Gets the leaf by a path given
        /// </summary>
        /// <param name="path">The path to find</param>
        public Object Find(string path)
        {
            if (path == "this")
                return this;
            // A leading "[n]" segment is dropped, so a path that starts at a list index is
            // searched from the next part.
            if (path.StartsWith("["))
                path = path.Substring(path.IndexOf("]") + 1);
            path = path.Trim('|');
            if (path.Contains("|"))
            {
                int depht = 0;
                if (path.StartsWith("this|"))
                {
                    return Find(path.Substring(5));
                }
                var firstkey = path.Split('|')[0];
                int lisitem = -1;
                if (firstkey.Contains("["))
                {
                    // Only the key part before '[' is looked up. Int32.Parse throws on an index
                    // that is not a number.
                    lisitem = Int32.Parse(firstkey.Substring(firstkey.IndexOf("[") + 1).TrimEnd(']'));
                    firstkey = firstkey.Split('[')[0];
                }
                if (!ContainsKey(firstkey))
                {
                    // When the first segment is not a key, the whole path is tried as a literal
                    // key, for keys that themselves contain '|'.
                    if (!ContainsKey(path)) return null;
                    return this[path];
                }
                else
                {
                    var child = this[firstkey];
                    if (lisitem > -1 && child != null && child.GetType().Name.ToLower().StartsWith("list"))
                    {
                        // An index past the end leaves the child as the whole list; since that is
                        // not a Generic, null is returned.
                        if (((dynamic)child).Count > lisitem)
                            child = ((dynamic)child)[lisitem];
                    }
                    if (child?.GetType() == typeof(Generic))
                    {
                        if (path.Length - firstkey.Length > 1) depht++;
                        var restpath = path.Substring(path.IndexOf('|') + 1);
                        return ((Generic)child).Find(restpath);
                    }
                    return null;
                }
            }
            else
            {
                // Reversing the path and cutting at the first '[' strips the last "[n]" suffix.
                // "list[3]" becomes "list"; a path with no '[' stays the same.
                string revpath = new string((path.ToArray().Reverse()).ToArray());
                revpath = revpath.Substring(revpath.IndexOf('[') + 1);
                string listkey = new string((revpath.ToArray().Reverse()).ToArray());
                if (ContainsKey(listkey))
                {
                    if (path.Contains("["))
                    {
                        int lisitem = Int32.Parse(path.Substring(path.IndexOf("[") + 1).TrimEnd(']'));
                        if (lisitem > -1 && this[listkey] != null && this[listkey].GetType().Name.ToLower().StartsWith("list"))
                        {
                            if (((dynamic)this[listkey]).Count > lisitem)
                                return ((dynamic)this[listkey])[lisitem];
                        }
                    }
                    // The result is the matching KeyValuePair, not the bare value. With no
                    // exact-case match it is default(KeyValuePair), not null. Callers unwrap pairs
                    // because of this.
                    return this.Where(x => x.Key == path).FirstOrDefault();

                }
                return null;
            }
        }

        /// <summary>
        /// Deletes the node found at the given path
        /// </summary>
        /// <param name="nodePath">The path of the node to delete</param>
        public void Delete(string nodePath)
        {
            // Shortcut: a path of a single top-level key removes that key.
            string lastkey = nodePath.Split('|').Last();
            if (lastkey == nodePath && ContainsKey(lastkey))
            {
                Remove(lastkey);
                return;
            }
            string firstkey = nodePath.Split('|').FirstOrDefault() ?? "";
            if (ContainsKey(firstkey))
            {
                dynamic firstnode = this[firstkey];
                if (firstnode != null && firstnode.GetType().Name.StartsWith("List"))
                {
                    // A path such as "list|2" removes item 2 of a top-level list.
                    if (Globals.IsNumeric(lastkey))
                    {
                        firstnode.RemoveAt(int.Parse(lastkey));
                        return;
                    }
                }
            }
            // TrimEnd trims a set of characters, not a suffix, so the parent path loses every
            // trailing character found in the last key. For "ab|ba" this leaves "", not "ab".
            string parentpath = nodePath.TrimEnd(lastkey.ToCharArray()).TrimEnd('|');
            object parent = Find(parentpath);
            if (parent == null) parent = Find(nodePath);
            if (parent == null) return;
            if (parent.GetType() == typeof(KeyValuePair<string, object>))
            {
                parent = ((KeyValuePair<string, object>)parent).Value;
            }
            int lisitem = -1;
            if (lastkey.Contains("["))
            {
                lisitem = Int32.Parse(lastkey.Substring(lastkey.IndexOf("[") + 1).TrimEnd(']'));
                lastkey = lastkey.Split('[')[0];
            }
            if (parent?.GetType() == typeof(Generic))
            {
                var parentgeneric = (Generic)parent;
                if (parentgeneric.ContainsKey(lastkey))
                {
                    // An indexed path removes that item of the list, as FromJson (List<object>) or
                    // FromFile (List<Generic>) builds it.
                    if (lisitem > -1 && parentgeneric[lastkey] is System.Collections.IList)
                    {
                        var items = (System.Collections.IList)parentgeneric[lastkey];
                        if (items.Count > lisitem)
                        {
                            items.RemoveAt(lisitem);
                        }
                        return;
                    }
                    parentgeneric.Remove(lastkey);
                }
            }
        }

        /// <summary>
        /// Sets a value at the given path, adding it when missing
        /// </summary>
        /// <param name="nodePath">The path of the node to set</param>
        /// <param name="value">The value to set</param>
        public void Set(string nodePath, object value)
        {
            string lastkey = nodePath.Split('|').Last();
            // TrimEnd trims characters, not a suffix, as in Delete. A single-segment path always
            // gets the parent "this".
            string parentpath = nodePath.TrimEnd(lastkey.ToCharArray()).TrimEnd('|');
            if (parentpath == "") parentpath = "this";
            object parent = Find(parentpath);
            if (parent == null)
            {
                // With no parent found, only an existing top-level key equal to the whole path is
                // overwritten; nothing is added.
                if (!ContainsKey(nodePath)) return;
                this[nodePath] = value;
                return;
            }
            if (parent.GetType() == typeof(KeyValuePair<string, object>))
            {
                parent = ((KeyValuePair<string, object>)parent).Value;
            }
            bool islist = parent != null && parent.GetType().Name.ToLower().StartsWith("list");
            int lisitem = -1;
            if (lastkey.Contains("["))
            {
                lisitem = Int32.Parse(lastkey.Substring(lastkey.IndexOf("[") + 1).TrimEnd(']'));
                lastkey = lastkey.Split('[')[0];
            }
            else if (islist)
            {
                // A bare numeric last segment selects a list index when the parent is a list. A
                // non-numeric segment throws here.
                if (lastkey != "") lisitem = Int32.Parse(lastkey);
            }
            if (parent?.GetType() == typeof(Generic))
            {
                var parentgeneric = (Generic)parent;
                if (parentgeneric.ContainsKey(lastkey))
                {
                    if (lisitem > -1 && parentgeneric[lastkey] != null && parentgeneric[lastkey].GetType().Name.ToLower().StartsWith("list"))
                    {
                        // The cast requires a List<object>. A List<Generic>, as FromFile produces,
                        // throws here.
                        var items = (List<object>)parentgeneric[lastkey];
                        if (items.Count > lisitem)
                            items[lisitem] = value;
                        else
                            items.Add(value);
                    }
                    else
                        parentgeneric[lastkey] = value;
                }
                else
                {
                    parentgeneric.Add(lastkey, value);
                }
            }
            else if (islist)
            {
                var items = (List<object>)parent;
                // An index that is missing, negative or out of range appends the value instead of
                // failing.
                if (items.Count <= lisitem || lisitem < 0)
                    items.Add(value);
                else
                    items[lisitem] = value;
            }
        }


        /// <summary>
        /// Opens a file as a Generic
        /// </summary>
        /// <param name="filename">The file to open</param>
        /// <param name="typename">The type if a list are to be casted</param>
        public static Generic FromFile(string filename, string typename = "", System.Text.Encoding encoding = null)
        {
            // Without an explicit encoding the file is read with the ISO encoding configured in
            // Globals.
            if (encoding == null) encoding = System.Text.Encoding.GetEncoding(Globals.DefaultIsoEncoding);
            Generic outvalue = new Generic();
            try
            {
                if (!System.IO.File.Exists(filename))
                    filename = Globals.RelativeFile(filename);
                string load = System.IO.File.ReadAllText(filename, encoding);
                if (filename.EndsWith("json"))
                {
                    return Generic.FromJson(load);
                }
                // Files not ending in "json" are read as a JSON array of objects and stored under
                // a single key, the file name that was read.
                var final = JsonConvert.DeserializeObject<List<Generic>>(load);
                outvalue.Add(filename, new List<Generic>());
                var values = (List<Generic>)outvalue[filename];
                foreach (var item in final)
                {
                    values.Add(item);
                }
                return outvalue;
            }
            catch
            {

            }
            // Any failure yields an empty Generic, so an unreadable file cannot be told apart from
            // an empty one.
            return outvalue;
        }

        /// <summary>
        /// Finds all occurences matching a regular expression
        /// </summary>
        /// <param name="regex">The regular expression</param>
        public List<object> FindByKey(string regex)
        {
            List<object> outvalue = new List<object>();
            foreach (var item in this.All())
            {
                // PathOf runs for every node in the tree, so this costs about the square of the
                // node count.
                string path = this.PathOf(item).ToLower();
                if (Globals.Matches(path, regex.ToLower()))
                {
                    outvalue.Add(item);
                }
            }
            return outvalue;
        }

        /// <summary>
        /// Returns all items into the generic object
        /// </summary>
        public List<object> All()
        {
            return All(this);
        }

        /// <summary>
        /// Returns all items into de generic object
        /// </summary>
        /// <param name="item">An object to traverse</param>
        public static List<object> All(object item)
        {
            // The item comes first, then its descendants depth first. Pairs are listed and then
            // their values, so each value appears both inside its pair and on its own.
            List<Object> outvalue = new List<object>();
            outvalue.Add(item);
            if (item?.GetType() == typeof(Generic))
            {
                foreach (var gitem in (Generic)item)
                {
                    outvalue.AddRange(All(gitem));
                }
            }
            else if (item != null && item.GetType().Name.ToLower().StartsWith("list"))
            {
                // Only List<object> can be traversed; another list type whose name starts with
                // "list" throws on the cast.
                foreach (var gitem in (List<object>)item)
                {
                    outvalue.AddRange(All(gitem));
                }
            }
            else if (item?.GetType() == typeof(KeyValuePair<string, Object>))
            {
                var kv = (KeyValuePair<string, Object>)item;
                outvalue.AddRange(All(kv.Value));
            }
            return outvalue;
        }

        /// <summary>
        /// Gets all parents of a child that accomplishes a regular expression
        /// </summary>
        /// <param name="regex">The regular expression</param>
        public List<object> ParentsAll(string regex)
        {
            var items = FindByKey(regex);
            // A match with no '|' in its path (a top-level key, or the root) has the root as parent.
            return items.Select(i => new { i, x = PathOf(i) }).Select(a => Find(a.x.Contains("|") ? a.x.Substring(0, a.x.LastIndexOf('|')) : "this")).Distinct().ToList();
        }

        /// <summary>
        /// Gets the parent of a child or leaf
        /// </summary>
        /// <param name="item">THe child</param>
        public object ParentOf(object item)
        {
            try
            {
                var path = PathOf(item);
                // Appending '|' makes a top-level path resolve to its own key, so its Find result,
                // the pair, is returned as its parent.
                if (!path.Contains("|")) path += "|";
                return this.Find(path.Substring(0, path.LastIndexOf('|')));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Finds the key value item of a child/parent
        /// </summary>
        /// <param name="g">The child <typeparamref name="TORDABEXGeneric"/></param>
        public string KeyOf(object g)
        {
            if (g.GetType() == typeof(KeyValuePair<string, object>))
            {
                var kv = (KeyValuePair<string, object>)g;
                return kv.Key;
            }
            var parent = ParentOf(g);
            if (parent == null)
                return "";
            // ParentOf gives the pair of the parent, or a top-level child's own pair.
            if (parent.GetType() == typeof(KeyValuePair<string, object>))
            {
                var pair = (KeyValuePair<string, object>)parent;
                if (g.Equals(pair.Value)) return pair.Key;
                parent = pair.Value;
            }
            if (parent.GetType() == typeof(Generic))
            {
                // The parent's direct entries are checked for the child.
                foreach (var item in (Generic)parent)
                {
                    if (g.Equals(item.Value))
                        return item.Key;
                }
            }
            else if (parent.GetType().Name.ToLower().StartsWith("list"))
            {
                return ((List<object>)parent).IndexOf(g).ToString();
            }
            return "";
        }

        /// <summary>
        /// Writes a TORDABEX file with the Generic object into it
        /// </summary>
        /// <param name="sourcefile">The file to write to</param>
        /// <param name="backuped">Backup the previous configuration file?</param>
        public void ToFile(string sourcefile, bool backuped = false)
        {
            var allJsons = ToJson();
            if (!System.IO.File.Exists(sourcefile))
            {
                System.IO.File.WriteAllText(sourcefile, allJsons);
                return;
            }
            var prevdir = new System.IO.FileInfo(sourcefile).Directory.FullName;
            var prevname = new System.IO.FileInfo(sourcefile).Name;
            // Backups go to a "backups" folder next to the file, named yyyyMMddHHmmss_name. Two
            // saves in the same second make Copy throw because the target already exists.
            string lastchange = prevdir + "//backups//" + DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + prevname;
            // The backups folder is created even when no backup is requested.
            if (!System.IO.Directory.Exists(prevdir + "//backups")) System.IO.Directory.CreateDirectory(prevdir + "//backups");
            if (backuped)
            {
                System.IO.File.Copy(sourcefile, lastchange);
            }
            // The old file is removed before writing. If the write fails, neither old nor new
            // content is left apart from any backup.
            System.IO.File.Delete(sourcefile);
            System.IO.File.WriteAllText(sourcefile, allJsons);
        }


        /// <summary>
        /// Opens an excel sheet into the generic object
        /// </summary>
        /// <param name="filename">The Excel file</param>
        /// <param name="leafparser">A parser function to create the leaf json</param>
        /// <param name="pathparser">A parser function to extract the row path</param>
        /// <param name="page">The page to opem</param>
        /// <param name="readheader">Read the header of the sheet?</param>
        public static Generic FromExcel(string filename, Func<object[], Generic> leafparser, Func<object[], List<string>> pathparser, int page = 0, bool readheader = false)
        {
            Generic outvalue = new Generic();
            using (var workBook = new DevExpress.Spreadsheet.Workbook())
            {
                workBook.LoadDocument(filename);
                // A page index past the end is clamped to the last sheet.
                if (workBook.Worksheets.Count <= page) page = workBook.Worksheets.Count - 1;
                var worksheet = workBook.Worksheets[page];
                workBook.Unit = DevExpress.Office.DocumentUnit.Point;
                workBook.BeginUpdate();
                int currentrow = 0;
                var pagedata = worksheet.GetDataRange();
                int columns = pagedata.ColumnCount;
                int rows = pagedata.RowCount;
                // Rows are counted from the top of the data range, as its indexer takes them; the
                // count starts one row before it because the loop increments before reading.
                currentrow = -1;
                int firstcolumn = pagedata.LeftColumnIndex;
                while (currentrow < rows - 1)
                {
                    currentrow += 1;
                    if (!readheader && currentrow == 0)
                        continue;
                    // The array is padded by the left column offset, so row values keep their
                    // absolute column positions for the parsers.
                    object[] prerow = new object[columns + firstcolumn];
                    for (int columni = 0; columni < columns; columni++)
                    {
                        prerow[columni + firstcolumn] = pagedata[currentrow, columni].Value;
                    }
                    var path = pathparser(prerow);
                    var leaf = leafparser(prerow);
                    // put in some structure
                    var currentvalue = outvalue;
                    foreach (var key in path)
                    {
                        // Each path segment becomes a nested Generic. If an existing value on the
                        // path is not a Generic, the cast throws.
                        if (!currentvalue.ContainsKey(key))
                            currentvalue.Add(key, new Generic());
                        currentvalue = (Generic)currentvalue[key];
                    }
                    foreach (var pair in leaf)
                    {
                        // Leaves from rows with the same path merge into one node; later rows
                        // overwrite earlier keys.
                        currentvalue.Add(pair.Key, pair.Value);
                    }
                }
            }
            return outvalue;

        }

        /// <summary>
        /// Saves the generic object as Excel
        /// </summary>
        /// <param name="leafparser">Processor from leaves to row list</param>
        /// <param name="headers">Header names for the excel</param>
        public byte[] AsExcel(Func<List<object>, Generic, List<object>> leafparser, List<string> headers = null, string filename = "temp.xlsx")
        {
            byte[] bytes = null;
            using (var workBook = new DevExpress.Spreadsheet.Workbook())
            {
                var worksheet = workBook.Worksheets[0];
                if (worksheet == null) { Console.WriteLine("OFF"); }
                var pagedata = worksheet.GetDataRange();
                var data = GetRows(this, leafparser);
                int currentrow = 0;
                int currentcolumn = 0;
                if (headers != null)
                {
                    foreach (var item in headers)
                    {
                        pagedata[currentrow, currentcolumn].SetValue(item);
                        currentcolumn += 1;
                    }
                    currentrow += 1;
                }
                foreach (var item in data)
                {
                    currentcolumn = 0;
                    foreach (var cell in item)
                    {
                        pagedata[currentrow, currentcolumn].SetValue(cell);
                        currentcolumn += 1;
                    }
                    currentrow += 1;
                }
                // The workbook is saved to a real file under that name and read back, so
                // concurrent calls with the same file name overwrite each other.
                workBook.SaveDocument(Globals.RelativeFile(filename));
                bytes = System.IO.File.ReadAllBytes(Globals.RelativeFile(filename));
            }
            return bytes;
        }


        /// <summary>
        /// Gets all rows of the object
        /// </summary>
        /// <param name="item">The root item of the object</param>
        /// <param name="leafparser">A function that gets a list of row values from a generic item</param>
        /// <param name="row">one of the resulting rows of the process</param>
        public List<List<object>> GetRows(Generic item, Func<List<object>, Generic, List<object>> leafparser, List<object> row = null)
        {
            if (row == null)
                row = new List<object>();
            List<List<object>> outvalue = new List<List<object>>();
            // A node with at least one non-Generic value is one row, which leafparser receives
            // with its key path; otherwise each child adds its key and recurses.
            if (item.Any(i => i.Value?.GetType() != typeof(Generic)))
            {
                outvalue.Add(leafparser(row, item));
            }
            else
            {
                foreach (var depth in item)
                {
                    // Union removes duplicates, so a key equal to an earlier path key is not added
                    // again and the row loses a column.
                    var finalrow = row.Union(new string[] { depth.Key }).ToList();
                    outvalue.AddRange(GetRows((Generic)depth.Value, leafparser, finalrow));
                }
            }
            return outvalue;
        }


        /// <summary>
        /// Sets a new row into the excel 
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="item">The item to write</param>
        /// <param name="row">the number of the row</param>
        /// <param name="hierarchy">The depth keys</param>
        /// <param name="leaf"></param>
        /// <param name="prevs"></param>
        private void SetRows(DevExpress.Spreadsheet.Worksheet sheet, Generic item, int row, List<int> hierarchy, Generic leaf, List<object> prevs = null)
        {
            if (prevs == null)
                prevs = new List<object>();
            var pagedata = sheet.GetDataRange();

            row += 1;
            int column = 0;
            foreach (var prev in prevs)
            {
                // Ancestor keys are written to the columns given by hierarchy at their depth; leaf
                // values go to the column that leaf maps to each key.
                pagedata[row, hierarchy[column]].SetValue(prev);
                column += 1;
            }

            foreach (var depth in item)
            {
                if (depth.Value.GetType() == typeof(Generic))
                {
                    int depthcolumn = prevs.Count;
                    pagedata[row, hierarchy[depthcolumn]].SetValue(depth.Key);
                    prevs.Add(depth.Key);
                    SetRows(sheet, depth.Value as Generic, row, hierarchy, leaf, prevs);
                }
                else
                {
                    // The leaf map must hold an int column for each leaf key, otherwise the cast
                    // throws.
                    pagedata[row, (int)leaf[depth.Key]].SetValue(depth.Value);
                }
            }
        }

        /// <summary>
        /// Gets the Root key-value item of a parent
        /// </summary>
        /// <param name="that">The child</param>
        public KeyValuePair<string, object> GetRootOf(KeyValuePair<string, Generic> that)
        {
            var searched = (dynamic)that;
            // Walks up through ParentOf until no parent is found. A top-level node is its own
            // parent here, so it can loop without end.
            do
            {
                var parent = ParentOf(searched);
                if (parent == null) break;
                searched = parent;
            } while (searched != null);
            return new KeyValuePair<string, object>(searched.Key, searched.Value);
        }

        /// <summary>
        /// Gets all root values of the generic file
        /// </summary>
        public List<KeyValuePair<string, object>> GetRoots()
        {
            var outvalue = new List<KeyValuePair<string, object>>();
            foreach (var item in this)
            {
                outvalue.Add(item);
            }
            return outvalue;
        }
        /// <summary>
        /// Checks a generic object for its members by a custom function
        /// </summary>
        /// <param name="item">THe object to check</param>
        /// <param name="logic">An inner caller, a function? for each children</param>
        /// <param name="tocheck">Another safe value to be passed to the function per item</param>
        public static bool CheckTree(KeyValuePair<string, object> item, Func<KeyValuePair<string, object>, object, bool> logic, object tocheck = null)
        {
            bool outvalue = true;
            // Only List<object> counts as a list here. Items in the list are ORed, so a list
            // passes when any Generic child passes; an empty list fails.
            if (item.Value?.GetType() == typeof(List<object>))
            {
                var value = (List<object>)item.Value;
                outvalue = false;
                foreach (var citem in value)
                {
                    if (citem?.GetType() == typeof(Generic))
                        foreach (var child in (Generic)citem)
                            outvalue = outvalue | CheckTree(child, logic, tocheck);
                }
            }
            else if (item.Value?.GetType() == typeof(Generic))
            {
                var value = (Generic)item.Value;
                // A Generic node passes only when logic passes for itself and all of its children.
                // Leaf values always pass.
                outvalue = logic(item, tocheck);
                foreach (var child in value)
                {
                    outvalue = outvalue & CheckTree(child, logic, tocheck);
                }
            }
            return outvalue;

        }

        /// <summary>
        /// Builds an instance of Generic,the types correspond to the instance of the type given.
        /// </summary>
        /// <param name="t">The type to turn generic</param>
        public static Generic FromType(Type t)
        {
            Generic outvalue = new Generic();
            // The type needs a public parameterless constructor, and so does each nested field
            // type, which is built recursively. A self-referencing field type recurses without
            // end.
            object instance = System.Activator.CreateInstance(t);
            foreach (FieldInfo item in t.GetFields())
            {

                if (item.IsPublic)
                {
                    if (item.FieldType.Equals(typeof(String)) || item.FieldType.IsValueType)
                    {
                        // Value-type fields (numbers, decimals, dates, enums) get their default
                        // values; strings take the instance's value and "" when that is null.
                        var newfield = item.FieldType.IsValueType ? Activator.CreateInstance(item.FieldType) : item.GetValue(instance);
                        if (newfield == null && item.FieldType.Equals(typeof(String))) newfield = "";
                        outvalue.Add(item.Name, newfield);
                    }
                    else
                    {
                        var nested = FromType(item.FieldType);
                        outvalue.Add(item.Name, nested);
                    }
                }

            }
            return outvalue;
        }
    }
}
