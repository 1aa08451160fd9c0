using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Assets.Utils
{
	/// <summary>
	/// Contexts over a model list, kept in the same order: inserting or removing a context inserts or
	/// removes its model at the same index.
	/// </summary>
	public class ContextList<TContext, TModel> : Collection<TContext>
	{
		private readonly List<TModel> _models;
		private readonly Func<TContext, TModel> _toModel;

		public ContextList(List<TModel> models, Func<TContext, TModel> toModel)
		{
			_models = models;
			_toModel = toModel;
		}

		/// <summary>
		/// Rebuilds the contexts from the models; the model list is left as it is.
		/// </summary>
		public void Sync(Func<TModel, TContext> create)
		{
			Items.Clear();
			foreach (var model in _models)
				Items.Add(create(model));
		}

		protected override void InsertItem(int index, TContext item)
		{
			_models.Insert(index, _toModel(item));
			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			_models.RemoveAt(index);
			base.RemoveItem(index);
		}
	}
}
