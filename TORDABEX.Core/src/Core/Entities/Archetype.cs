/*
 * Holds a JSON-like tree as a string-keyed dictionary with a nullable Guid Id. Nested objects
 * become nested Archetype instances and JSON arrays become List<object>. Instances are built from
 * JSON text, JTokens or plain dictionaries through the From and Set methods, and AsJson walks the
 * tree back into a JObject. Matches tests whether the tree contains a prototype tree, SetByPath
 * writes through '|'-separated keys, and FromFile and FromList are static builders.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.IO;
using System;
using System.Collections.Generic;
using TORDABEX.Common;

namespace TORDABEX.Core.Entities
{
    [Serializable]
    public class Archetype : Dictionary<string, object>
    {
        public Guid? Id;

        public Archetype(Guid? id = null) 
        {
            if(id is null)
                this.Id = Guid.NewGuid(); 
            else
                this.Id = id;
        }

        /// <summary>
        /// Returns def only when the key is absent; a key stored with a null value returns null.
        /// </summary>
        public object Get(string name, object def)
        {
            if(!this.ContainsKey(name))
            {
                return def;
            }
            
            return this[name];
        }

        public Archetype(string json) 
        {
            // A null string leaves Id null and the dictionary empty.
            if(json is null)
                return;
            Id =Guid.NewGuid();
            From(json);
        }

        public Archetype(Dictionary<string, object> that)
        {
            if (that is null) return;
            // The Id key is found case-insensitively and is also copied into the dictionary below,
            // like any other entry.
            var idKey = that.Keys.Where(k => k.ToLower() == "id").FirstOrDefault();
            if (idKey is null)
                this.Id = Guid.NewGuid();
            else
            {
                if (that[idKey]?.GetType() != typeof(Guid?) && that[idKey]?.GetType() != typeof(Guid))
                {
                    Guid id;
                    // A value that is not a Guid is read as text. If it does not parse, or is null,
                    // Id stays null.
                    if (Guid.TryParse(Convert.ToString(that[idKey]), out id))
                        this.Id = id;
                }
                else
                    this.Id = (Guid?)that[idKey];

            }
            foreach (var key in that.Keys)
            {
                // Only values whose exact runtime type is Dictionary<string, object> are
                // converted; derived dictionaries, including Archetype, are stored as they are.
                if (that[key]?.GetType() == typeof(Dictionary<string, object>))
                {
                    this.Add(key, new Archetype((Dictionary<string, object>)that[key]));
                }
                else
                    this.Add(key, that[key]);
            }
        }

        public void From(string json)
        {
            // Any other text must parse as a JSON object, otherwise JObject.Parse throws.
            if (json.ToLower() == "null" || json == "")
                return;
           var jo =  JObject.Parse(json);
            foreach (JToken child in jo.Children())
            {
                From(child);
            }
        }

        public Archetype(JToken token) 
        {
            // A Guid token only sets Id and adds no entries.
            if(token.Type == JTokenType.Guid)
            {
                this.Id = new Guid(token.ToString());
            }
            else
            {
                this.Id = Guid.NewGuid();
                // Only property and object tokens add entries, so other token kinds leave the
                // instance empty.
                From(token);
            }
        }

        public void From(JProperty jp)
        {
            try
            { 
                if (jp.Value.Type == JTokenType.Array)
                {
                  List<object> items = new List<object>();

                    foreach (JToken element in (JArray)jp.Value)
                    {
                        // Elements with child tokens become Archetypes, and scalars become plain
                        // CLR values.
                        if (element.HasValues)
                            items.Add(new Archetype(element));
                        else
                            items.Add(element.ToObject<object>());
                    }

                    this.Set(jp.Name, items);
                }
                else 
                {
                    this.Set(jp);
                }

            } catch (Exception ex)
            {
                // On any failure the property is stored again through Set(JProperty), so the key
                // is kept even if the array handling failed.
                this.Set(jp);
            }
        }

        public void Set(JProperty jp)
        {
            if(jp.Value.HasValues)
                this.Set(jp.Name, new Archetype(jp.Value));
            else
                this.Set(jp.Name, jp.Value.ToObject<Object>());
        }

        public void Set(string name, object item)
        {
            if(this.ContainsKey(name))
            {
                this[name] = item;
            } else
            {
                this.Add(name, item);
            }
        }

        public void SetByPath(string path, object item)
        {
            if (path.Contains("|"))
            {
                // For "a|b|c" the key is "a" and the recursive call gets "b|c".
                var key = path.Split('|')[0];
                
                if (!this.ContainsKey(key))
                {
                    // A missing level is created with a fresh Id. An existing value at that key
                    // that is not an Archetype makes the cast below throw.
                    this.Add(key, new Archetype((Guid?)null));
                }

                ((Archetype)this[key]).SetByPath(path.Substring(key.Length + 1), item);
            } else
            {
                if (this.ContainsKey(path))
                {
                    this[path] = item;
                }
                else
                {
                    this.Add(path, item);
                }
            }
        }

        public void From(JToken token)
        {
            if (token.Type == JTokenType.Property)
            {

                From(token.ToObject<JProperty>());
            }
            else if (token.Type == JTokenType.Object)
            {
                var jo = token.ToObject<JObject>();
                foreach (JToken child in jo.Children())
                {
                    From(child);
                }
            } 
        }

        public string AsJson { get { 
                return JsonObjected(this).ToString(); 
            } }
        public JObject JsonObjected(Archetype that)
        {
            var jo = new JObject();
            foreach (var item in that)
            {
                try
                {
                    // Id is not written unless it is also a dictionary entry.
                    if (item.Value is null)
                        jo.Add(new JProperty(item.Key, null));
                    else
                        if (item.Value.GetType() == typeof(Archetype))
                        jo.Add(new JProperty(item.Key, JsonObjected((Archetype)item.Value)));
                    else if (item.Value.GetType() == typeof(List<Archetype>))
                        jo.Add(new JProperty(item.Key, ((List<Archetype>)item.Value).Select(s => JsonObjected(s)).ToList()));
                    else
                        jo.Add(new JProperty(item.Key, item.Value));
                }
                catch (Exception ex)
                {
                    try
                    {

                        // If adding the value directly throws, the output of Globals.JsonFrom is
                        // tried instead. If that also throws, the entry is left out of the output.
                        jo.Add(new JProperty(item.Key, Globals.JsonFrom(item.Value)));
                    }
                    catch { }
                }
            }
            return jo;
        }

        public bool Matches(Archetype proto)
        {
            // Every prototype key must exist here, and extra keys here are ignored, so an empty
            // prototype matches anything. Id is not compared.
            foreach(var item in proto)
            {
                if (!this.ContainsKey(item.Key)) return false;
                if (item.Value is Archetype && this[item.Key] is Archetype)
                {
                    if (((Archetype)this[item.Key]).Matches((Archetype)item.Value) == false)
                        return false;
                    continue;
                }
                // The dynamic comparison uses the runtime types, so a prototype int 5 equals a
                // stored long 5 that came from JSON. Reference types without their own operator
                // are compared by reference.
                if ((dynamic)this[item.Key] != (dynamic)item.Value)
                    return false;
            }
            return true;
        }

        internal static Archetype FromFile(string filename)
        {
            if (File.Exists(filename)){
                var content = File.ReadAllText(filename);
                return new Archetype(content);
            } else
            {
                // A missing file gives an empty instance with a new Id instead of an error.
                return new Archetype((Guid?)null);  
            }
        }

        public static Archetype FromList(List<object> value)
        {
            Archetype ret = new Archetype((Guid?)null);
            // Every element must be an Archetype, or the cast throws.
            foreach(Archetype item in value)
            {
                // The key is the element's Name entry, or "Item-" plus the current count. For an
                // item named "a" followed by one without a name, the keys are "a" and "Item-1". A
                // duplicate name makes Add throw.
                ret.Add((string)item.Get("Name", "Item-" + ret.Count.ToString()), item);
            }
            return ret;
        }
    }
}
