using System;
using System.Collections.Generic;

namespace Assets.Utils
{
	/// <summary>
	/// Contexts over a model dictionary with the same keys: adding a context adds its model under the
	/// key, clearing drops the models the contexts still wrap.
	/// </summary>
	public class ContextDictionaryToDictionary<TKey, TContext, TModel> : Dictionary<TKey, TContext>
	{
		private readonly Dictionary<TKey, TModel> _models;
		private readonly Func<TContext, TModel> _toModel;

		public ContextDictionaryToDictionary(Dictionary<TKey, TModel> models, Func<TContext, TModel> toModel)
		{
			_models = models;
			_toModel = toModel;
		}

		/// <summary>
		/// Rebuilds the contexts from the models; the model dictionary is left as it is.
		/// </summary>
		public void Sync(Func<TModel, TContext> create)
		{
			base.Clear();
			foreach (var pair in _models)
				base.Add(pair.Key, create(pair.Value));
		}

		public new void Add(TKey key, TContext context)
		{
			base.Add(key, context);
			_models.Add(key, _toModel(context));
		}

		/// <summary>
		/// A context already cut off from its model (it maps to another model or none) leaves the
		/// model in place.
		/// </summary>
		public new void Clear()
		{
			TModel model;
			foreach (var pair in this)
				if (_models.TryGetValue(pair.Key, out model) && Equals(model, _toModel(pair.Value)))
					_models.Remove(pair.Key);
			base.Clear();
		}
	}
}
