/*
 * Defines the deployer's data entities and a ParserInstance that reads or writes a data source by
 * running snippet code loaded from ParserFile. Get resolves the source, which is either a local
 * file found from ConnectionString and RoutePath with @key placeholders filled from the parameters
 * or a TFS fetch, and passes this instance, the parameters and the data to the code named by
 * GetMethod through Globals.ExecuteCode. Set runs SetMethod on the input first, takes its "data"
 * entry, then backs up and overwrites the local file or pushes the data to TFS. Errors are
 * gathered in a Generic, and callers test for its "ERRORS" key instead of catching exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Microsoft.CSharp.RuntimeBinder;
using TORDABEX.Utils;
using TORDABEX.Common.Entities;
using TORDABEX.Common;

namespace TORDABEX.Core.Entities
{
	/// <summary>
	/// Marker attribute: GetArchetypes reports only the snippet types that carry it.
	/// </summary>
	public class DeployableArchetype : Attribute
	{
		public string Applicables = "";
		public DeployableArchetype(string restrictedto="")
		{
		}
	}

	public static class My
	{
		/// <summary>
		/// Lookup for literal texts, loaded from literales.json when My is first used; the TFS
		/// credential messages in Get and Set are passed through it.
		/// </summary>
		public static Literals Literal = new Literals("literales.json");
	}

	public class Guidable
	{
		/// <summary>
		/// A new random Id is assigned every time an instance is constructed.
		/// </summary>
		public Guid Id = Guid.NewGuid();
		public Guidable()
		{

		}
	}

	public class DataFile : Guidable
    {
		public string ConnectionString= "";
		public string RoutePath="";
		/// <summary>
		/// Chooses whether Get and Set use the local-file branch or the TFS branch.
		/// </summary>
		public RepositorySourceType SourceType=RepositorySourceType.LocalFile;
		public DataFile()
		{

		}

	}

	public class Parameter : Guidable
	{
		public string Key;
		/// <summary>
		/// Must be non-null when given to the Parameter overloads of Get or Set, because they call
		/// ToString on it.
		/// </summary>
		public object Value;
		public Parameter()
		{

		}

	}
	public class WebUser : Guidable
	{
		public string Name;
		public string Password;
		public List<string> Roles = new List<string>();
		public List<Guid> ClientIds = new List<Guid>();

		public WebUser()
		{

		}
	}

	public class DeployerClient: Guidable
	{
		public string Name;
		public string Description;
		public string Password;
		public List<Guid> Parameters = new List<Guid>();
		public List<Guid> Parsers = new List<Guid>();
		public Generic ExtendedData= new Generic();
		public DeployerClient()
		{

		}
	}

    public class ParserInstance : DataFile
    {
        public string EditorName = "~/Views/JsonEditor/Index.cshtml";
        public string ParserFile;
        public string GetMethod;
        public string SetMethod;
        public string UpsertRoutine;
		public string Alias;
        /// <summary>
        /// Only GetArchetypes skips loading when this is true; Get and Set reload the snippets on
        /// every call and then set it.
        /// </summary>
        private bool SnippetsLoaded= false;
        /// <summary>
        /// Returns the names of the loaded snippet types marked with DeployableArchetype, joined by
        /// commas (for example "Alpha,Beta"), or an empty string when none are marked.
        /// </summary>
        public string GetArchetypes()
        {
            List<string> archtypes = new List<string>();
            if (!SnippetsLoaded)
            {
                Globals.LoadSnippetsFromFile(ParserFile);
				SnippetsLoaded = true;
            }
            foreach (var t in Globals.Snippets.Keys)
            {
	            if (t.CustomAttributes.Count() > 0)
	            {
		            if (t.CustomAttributes.Any(a => a.AttributeType == typeof(DeployableArchetype)))
		            {
			            archtypes.Add(t.Name);
					}
				}
			}
            return string.Join(",",archtypes);

        }
        /// <summary>
        /// Turns each Parameter into a string pair and calls the pair overload; a null list goes to
        /// the parameterless call.
        /// </summary>
        public Generic Get(List<Parameter> parameters)
        {
	        if (parameters == null) return Get();
	        var list = parameters.Select(m => new KeyValuePair<string, string>(m.Key, m.Value.ToString())).ToList();
	        return Get(list);
        }
        public Generic Get(List<KeyValuePair<string, string>> parameters = null)
        {
            Generic result = new Generic();
	        var resultParams = new Generic();
	        // The snippet finds its inputs under fixed keys: "this", "parameters", then
	        // "sourcefile" or "data".
	        resultParams.Add("this", this);
	        resultParams.Add("parameters", parameters);
            dynamic data = null;
            if (SourceType == RepositorySourceType.LocalFile)
            {
                // Passing false means a missing file is created empty, so a new route returns
                // empty text instead of an error.
                var fi = CheckSources(parameters, result, false);
                if (result.ContainsKey("ERRORS")) return result;
                // Excel files are handed over by path only and data stays null; every other
                // extension is read in full as text.
                if (fi.Extension == ".xls" || fi.Extension == ".xlsx")
                {
	                resultParams.Add("sourcefile", fi.FullName);
                }
                else data = System.IO.File.ReadAllText(fi.FullName);



            }

            if (SourceType == RepositorySourceType.TeamFoundationService)
            {
	            // Missing credentials are only recorded here; the ERRORS check after the TFS call
	            // returns them.
	            if (parameters == null || !parameters.Any(a => a.Key == "tfsuser"))
		            Globals.IncludeError(My.Literal.Get($"El parámetro tfsuser no se encuentra, incluya el nombre de usuario de TFS como parámetro tfsuser para su configurador."), result);

	            if (parameters == null || !parameters.Any(a => a.Key == "tfspass"))
		            Globals.IncludeError(My.Literal.Get($"El parámetro tfspass no se encuentra, incluya su clave de usuario de TFS como parámetro tfspass para su configurador."), result);

	            data = TFS.GetFromTFS(resultParams, result);
	            if (result.ContainsKey("ERRORS"))
		            return result;
            }

            Globals.LoadSnippetsFromFile(ParserFile);
            SnippetsLoaded = true;
            resultParams.Add("data", data);
			// The snippet's Generic replaces result, so this point is reached only when no error
			// was recorded above.
			result = Globals.ExecuteCode(GetMethod, resultParams);

            return result;
            

        }
        private FileInfo CheckSources(List<KeyValuePair<string, string>> parameters, Generic result, bool mustexistfile=true)
        {

	        var conn = ConnectionString.Trim('/');
	        var route = RoutePath.Trim('/');

			foreach (var p in parameters ?? new List<KeyValuePair<string, string>>())
            {
	            // A key given twice reports an error on each of its occurrences, and only its
	            // first value is substituted, because the placeholder is already gone on the
	            // second pass.
	            int parmcount = parameters.Count(x => x.Key == p.Key);
	            if (parmcount>1)
	            {
		            Globals.IncludeError( $"El parámetro @{p.Key} esta replicado {parmcount} veces.",result);
				}

				// Substitution is plain text, so key "id" also rewrites the start of "@idx".
				if (conn.Contains("@" + p.Key)) conn = conn.Replace("@" + p.Key, p.Value);
                if (route.Contains("@" + p.Key)) route = route.Replace("@" + p.Key, p.Value);

			}
            var path = (conn + "\\" + route).Trim('/').Replace('/', '\\');
            // The boundary check runs only when ConnectionString is non-empty; on failure a
            // FileInfo is still returned, and callers must test ERRORS before using it.
            if (conn.Length > 0 && !IsInsideFolder(conn.Replace('/', '\\'), path))
            {
	            Globals.IncludeError("La ruta " + path + " queda fuera de " + conn + ".", result);
	            return new FileInfo(path);
            }
            // When mustexistfile is false, a missing file is created empty, and a creation failure
            // becomes an error text.
            if (mustexistfile && !File.Exists(path)) Globals.IncludeError("El archivo " + path + " no existe.", result);
            else if (!mustexistfile && !File.Exists(path))
            {
	            try
	            {
		            File.WriteAllText(path, "");

				}
	            catch (System.Exception e)
	            {
		            Globals.IncludeError(e.ToString(), result);
	            }
			}

			return new FileInfo(path);
        }
        /// <summary>
        /// Normalises both paths to full form, with the base ending in exactly one backslash, and
        /// compares them ignoring case. "C:\data\..\x" becomes "C:\x" and is rejected. Paths that
        /// GetFullPath cannot parse count as outside.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
	        try
	        {
		        var baseFull = Path.GetFullPath(folder + "\\").TrimEnd('\\') + "\\";
		        var full = Path.GetFullPath(path);
		        return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase)
		               || string.Equals(full.TrimEnd('\\') + "\\", baseFull, StringComparison.OrdinalIgnoreCase);
	        }
	        catch (System.Exception)
	        {
		        return false;
	        }
        }
        public bool Set(Generic input, List<Parameter> parameters)
        {
	        if (parameters == null) return Set(input);
	        var list = parameters.Select(m => new KeyValuePair<string, string>(m.Key, m.Value.ToString())).ToList();
	        return Set(input,list);
        }
        /// <summary>
        /// Writes through SetMethod; the input Generic is changed in place, and any failure returns
        /// false.
        /// </summary>
        public bool Set(Generic input, List<KeyValuePair<string, string>> parameters=null)
        {
			try
            {
	            Globals.LoadSnippetsFromFile(ParserFile);
	            SnippetsLoaded = true;
	            input.Add("this", this);
	            input.Add("parameters", parameters);
	            var result = Globals.ExecuteCode(SetMethod, input);
	            if (result.ContainsKey("ERRORS"))
	            {
		            // Snippet errors are only printed, and the caller sees just false.
		            foreach (string error in (List<string>)result["ERRORS"])

		            {
			            Globals.Print(error, ConsoleColor.Black, ConsoleColor.Black);
		            }
		            return false;
	            }
				// SetMethod must put the content in "data": a byte array for Excel targets, a
				// string otherwise, since the dynamic value chooses the write overload.
				dynamic data = result.Get("data");

				if (data == null)
				{
					return false;
				}
				if (SourceType == RepositorySourceType.LocalFile)
                {
                    var fi = CheckSources(parameters, result,false);
	                if (result.ContainsKey("ERRORS"))
					{
						return false;
					}
					// An existing file is copied into a backups subfolder under a
					// yyyyMMddHHmmss-prefixed name and then deleted before the new content is
					// written.
					if (File.Exists(fi.FullName) )
					{
						var dir = fi.Directory;
						string file = fi.Name;
						string destinationfile = dir + "//backups//" + DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + file;
						if (!Directory.Exists(dir + "//backups"))
						{
							Directory.CreateDirectory(dir + "//backups");
						}
						File.Copy(fi.FullName, destinationfile);
						File.Delete(fi.FullName);
					}
                    if (fi.Extension == ".xls" || fi.Extension == ".xlsx")
					{
						File.WriteAllBytes(fi.FullName, data);
						
					}
					
                    else File.WriteAllText(fi.FullName, data);
                }

                if (SourceType == RepositorySourceType.TeamFoundationService)
                {
	                // Unlike Get, this branch needs a non-null parameters list.
	                if (!parameters.Any(a => a.Key == "tfsuser"))
		                Globals.IncludeError(My.Literal.Get($"El parámetro tfsuser no se encuentra, incluya el nombre de usuario de TFS como parámetro tfsuser para su configurador."), result);

	                if (!parameters.Any(a => a.Key == "tfspass"))
		                Globals.IncludeError(My.Literal.Get($"El parámetro tfspass no se encuentra, incluya su clave de usuario de TFS como parámetro tfspass para su configurador."), result);
					TFS.SetToTFS(input,result,data);
					if (result.ContainsKey("ERRORS"))
						return false;
				}

                return true;
            }
            catch (System.Exception ex)
            {
				// Any exception is written to the console and reported only as false.
				Console.WriteLine(ex.ToString());
	            return false;
            }
        }
    }
}
