using System;
using System.Collections.Generic;

namespace Assets.Utils
{
	/// <summary>
	/// Contexts keyed over a model list: adding, replacing or removing a context adds, replaces or
	/// removes its model in the list.
	/// </summary>
	public class ContextDictionary<TKey, TContext, TModel> : Dictionary<TKey, TContext>
	{
		private readonly List<TModel> _models;
		private readonly Func<TContext, TModel> _toModel;

		public ContextDictionary(List<TModel> models, Func<TContext, TModel> toModel)
		{
			_models = models;
			_toModel = toModel;
		}

		/// <summary>
		/// Rebuilds the contexts from the models; the model list is left as it is.
		/// </summary>
		public void Sync(Func<TModel, TKey> key, Func<TModel, TContext> create)
		{
			base.Clear();
			foreach (var model in _models)
				base.Add(key(model), create(model));
		}

		public new void Add(TKey key, TContext context)
		{
			base.Add(key, context);
			_models.Add(_toModel(context));
		}

		public new bool Remove(TKey key)
		{
			TContext old;
			if (!TryGetValue(key, out old))
				return false;
			_models.Remove(_toModel(old));
			return base.Remove(key);
		}

		public new TContext this[TKey key]
		{
			get { return base[key]; }
			set
			{
				Remove(key);
				Add(key, value);
			}
		}
	}
}
