/*
 * Maps the status codes returned by the PBX server to English messages and lets callers look one
 * up. The constructor first fills gsErrors with fixed code/message pairs, then copies them into
 * listOfErrors as ErrorBase records whose Code and InternalCode both hold the key and whose
 * Language is "EN". Every findErrorBy overload ends in the three-argument one, which searches only
 * listOfErrors and never the dictionary. listOfErrors is built once in the constructor, so lookups
 * see exactly that snapshot.
 */
namespace TORDABEX.Intercom.API.Classes
{
    using TORDABEX.Intercom.API.Entities;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class Error : ErrorBase
    {
        /// <summary>
        /// Code-to-message table whose keys are the code as text, such as "-6" rather than -6, so
        /// lookups must pass codes in that string form.
        /// </summary>
        private Dictionary<string, string> gsErrors;
        /// <summary>
        /// Searchable copy of gsErrors used by findErrorBy; this initializer runs before the
        /// constructor body, which then replaces the list.
        /// </summary>
        private List<ErrorBase> listOfErrors = new List<ErrorBase>();

        public Error()
        {
            // On a new instance gsErrors is still null here, so the table and list are always
            // built, and createDictionary must run first because getErrors enumerates gsErrors.
            if (gsErrors == null)
            {
                gsErrors = createDictionary();
                listOfErrors = getErrors();
            }
        }

        /// <summary>
        /// Create an Error Dictionary is based on .htm definition
        /// </summary>
        /// <returns>Dictionary of Errors based on GrandStream PBX</returns>
        public Dictionary<string, string> createDictionary()
        {
            try
            {
                if (gsErrors == null)
                {
                    gsErrors = new Dictionary<string, string>();
                }

                //These Errors are the own result from Server
                if (gsErrors != null)
                {
                    // Adds to the existing dictionary instead of replacing it, so a second call on
                    // the same instance hits Dictionary.Add with keys already present and throws
                    // ArgumentException, which the catch passes on.
                    gsErrors.Add("0", "Success");
                    gsErrors.Add("-1", "Invalid parameters");
                    gsErrors.Add("-5", "Need authentication");
                    gsErrors.Add("-6", "Cookie error");
                    gsErrors.Add("-7", "Connection closed");
                    gsErrors.Add("-8", "System timeout");
                    gsErrors.Add("-9", "Abnormal system error!");
                    gsErrors.Add("-15", "Invalid value");
                    gsErrors.Add("-16", "No such item.Please refresh the page and try again");
                    gsErrors.Add("-19", "Unsupported");
                    gsErrors.Add("-24", "Failed to operate data");
                    gsErrors.Add("-25", "Failed to update data");
                    gsErrors.Add("-26", "Failed to get data");
                    gsErrors.Add("-37", "Wrong account or password!");
                    gsErrors.Add("-43", "Some data in this page has been modified or deleted. Please refresh the page and try again");
                    gsErrors.Add("-44", "This item has been added");
                    gsErrors.Add("-45", "Operating too frequently or other users are doing the same operation.Please retry after 15 seconds.");
                    gsErrors.Add("-46", "Operating too frequently or other users are doing the same operation.Please retry after 15 seconds.");
                    gsErrors.Add("-47", "No permission");
                    gsErrors.Add("-50", "Command contains sensitive characters");
                    gsErrors.Add("-51", "Another task is running now");
                    gsErrors.Add("-57", "Operating too frequently, or other users are doing the same operation. Please retry after 60 seconds");
                    gsErrors.Add("-68", "Login Restriction");
                    gsErrors.Add("-69", "There is currently a conference going on.Changes cannot be applied at this time");
                    gsErrors.Add("-70", "Login Forbidden");
                    gsErrors.Add("-71", "The username doesn't exist");
                    gsErrors.Add("-90", "The conference is busy, cannot be edited or deleted");
                    gsErrors.Add("-98", "There are currently digital calls.Failed to apply configuration");
                }
            }
            catch(Exception)
            {
                // A bare throw rethrows the caught exception unchanged with its original stack
                // trace, the same as in the other catch blocks here.
                throw;
            }
            return gsErrors;
        }

        /// <summary>
        /// Convert dictionary to list
        /// </summary>
        /// <returns>List of Errors based on Grandstream Error's Dictionary</returns>
        public List<ErrorBase> getErrors()
        {
            List<ErrorBase> errors = new List<ErrorBase>();
            ErrorBase error = null;

            try
            {
                // Needs gsErrors to be built already, since a foreach over a null dictionary
                // throws; each key becomes one new record.
                foreach (KeyValuePair<string, string> item in gsErrors)
                {
                    error = new ErrorBase();
                    if (error == null)
                    {
                        break;
                    }
                    error.Code = item.Key;
                    error.Description = item.Value;
                    // Every record is tagged "EN", so a lookup that passes any other language
                    // finds nothing.
                    error.Language = "EN";
                    // InternalCode repeats Code, so a three-argument lookup only matches when
                    // _internalcode equals _code.
                    error.InternalCode = item.Key;
                    errors.Add(error);
                }
            }
            catch(Exception)
            {
                throw;
            }
            return errors;
        }

        public ErrorBase findErrorBy(string _code)
        {
            ErrorBase error = null;
            try
            {
                // Passes null for language and internal code, which the three-argument overload
                // treats as no filter on those fields.
                error = findErrorBy(_code, null, null);
            }
            catch (Exception)
            {
                throw;
            }

            return error;
        }

        public ErrorBase findErrorBy(string _code, string _language)
        {
            ErrorBase error = null;
            try
            {
                error = findErrorBy(_code, _language, null);
            }
            catch (Exception)
            {
                throw;
            }

            return error;
        }

        public ErrorBase findErrorBy(string _code, string _language, string _internalcode)
        {
            ErrorBase error = null;
            List<ErrorBase> errorsFound = null;

            try
            {
                if (!listOfErrors.Any())
                {
                    return error;
                }

                // When all three arguments are present, one combined predicate is applied; for
                // example ("-6", "EN", "-6") returns the "Cookie error" record.
                if (!string.IsNullOrEmpty(_code) && !string.IsNullOrEmpty(_language) && !string.IsNullOrEmpty(_internalcode))
                {
                    errorsFound = listOfErrors.Where(h => h.Code == _code &&
                                                        h.Language == _language &&
                                                        h.InternalCode == _internalcode)
                                                        .ToList();
                }
                else
                {

                    // Otherwise each non-empty argument narrows the list in turn and empty ones
                    // are skipped. Where with ToList makes new lists, so listOfErrors itself is
                    // never changed. For example ("-6", "ES", null) keeps one record after the
                    // code filter and none after the language filter, so null is returned. With no
                    // arguments at all, the first record of the whole list comes back.
                    errorsFound = listOfErrors;

                    if (errorsFound.Any() && !string.IsNullOrEmpty(_code))
                    {
                        errorsFound = errorsFound.Where(h => h.Code == _code).ToList();
                    }

                    if (errorsFound.Any() && !string.IsNullOrEmpty(_language))
                    {
                        errorsFound = errorsFound.Where(h => h.Language == _language).ToList();
                    }

                    if (errorsFound.Any() && !string.IsNullOrEmpty(_internalcode))
                    {
                        errorsFound = errorsFound.Where(h => h.InternalCode == _internalcode).ToList();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // With several matches only the first is returned; codes are unique dictionary
                // keys, so any code filter leaves at most one record.
                if (errorsFound.Any())
                {
                    error = errorsFound.First();
                }
            }
            return error;
        }
    }
}
