/*
 * Runs a script snippet over a list of items. ApplyTo builds one input dictionary from the
 * caller's inputs, then the DataInputs values, then Arguments, each added only while its key is
 * still free. It then adds the items under ItemsKey, runs Snippet through Globals.ExecuteCode,
 * logs any ERRORS entries as warnings and returns what the snippet left under ItemsKey.
 */
using System;
using System.Collections.Generic;
using TORDABEX.Common;

namespace TORDABEX.Core.Entities.Presentation
{
	[Serializable]
	public class Filter
	{
		public List<InputItem> DataInputs = new List<InputItem>();

		public Dictionary<string, object> Arguments = new Dictionary<string, object>();

		public string Name;

		public string Description;

		public string ItemsKey = "Items";

		public string Snippet;

		public List<string> ApplicableTypes = new List<string>();

		public string Tags;

		public List<T> ApplyTo<T>(List<T> items, Dictionary<string, object> inputs = null)
		{
			if (inputs == null)
			{
				inputs = new Dictionary<string, object>();
			}
			else
			{
				foreach (KeyValuePair<string, object> item in inputs)
				{
					if (!inputs.ContainsKey(item.Key))
					{
						inputs.Add(item.Key, item.Value);
					}
				}
			}
			foreach (InputItem dataInput in DataInputs)
			{
				if (!inputs.ContainsKey(dataInput.Name))
				{
					inputs.Add(dataInput.Name, dataInput.Value);
				}
			}
			foreach (KeyValuePair<string, object> argument in Arguments)
			{
				if (!inputs.ContainsKey(argument.Key))
				{
					inputs.Add(argument.Key, argument.Value);
				}
			}
			// Add throws if inputs already holds ItemsKey, for example when a caller passes
			// "Items". A dictionary the caller passes in is filled in place.
			inputs.Add(ItemsKey, items);
			Dictionary<string, object> result = Globals.ExecuteCode(Snippet, inputs);
			if (result.ContainsKey("ERRORS"))
			{
				foreach (string error in (List<string>)result["ERRORS"])
				{
					Utils.Logger.LogWarning(GetType(), error);
				}
			}
			// When the script's result lacks ItemsKey, the original list is returned as it was.
			if (!result.ContainsKey(ItemsKey))
			{
				return (List<T>)inputs[ItemsKey];
			}
			dynamic returnedItems = result[ItemsKey];
			List<T> list = new List<T>();
			// Each item is converted to T at run time through dynamic, so an item of another type
			// throws.
			foreach (dynamic returnedItem in returnedItems)
			{
				list.Add(returnedItem);
			}
			return list;
		}
	}
	[Serializable]
	public class InputItem
	{
		public string Name;

		public string Description;

		public object Value;

		public string Format;
	}
}
