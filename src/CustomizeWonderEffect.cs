/*
 * Opens the wonder builder for a wonder. When the player begins, it copies the chosen form, size,
 * finish and gallery onto the wonder and marks it customized if any of them differs from the
 * default wonder. If an in-progress wonder task exists, it restarts construction: it cancels that
 * task and resolves a fresh BuildWonderEffect while Global.CustomizeWonderInProgress is true.
 */
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class CustomizeWonderEffect : Effect
{
	private readonly Wonder _wonder;

    public CustomizeWonderEffect(Wonder wonder)
    {
		_wonder = wonder;
    }

    protected override void ResolveEffect()
    {
        var builderController = Object.FindObjectOfType<WonderBuilderController>();
		builderController.Initialize (new WonderBuilderController.Args() { 
			TitleId = "wonder_title_" + _wonder.Id,
			Wonder = _wonder,
			OnBegin = settings => {
				BuildWonder(settings);
			}
		});
		builderController.ShowInQueue();
    }

	private void BuildWonder(System.Collections.Hashtable settings)
	{
		// With null settings the current ids are kept, but the customized flag is still recomputed
		// and construction is still restarted.
		if (settings != null) 
		{
			if( settings.ContainsKey( "form" ) ) 
			{
				_wonder.FormId = (string)settings [("form")];
			}

			if( settings.ContainsKey( "size" ) )
			{
				_wonder.SizeId = (string)settings[("size")];
			}

			if( settings.ContainsKey( "finish" ) ) {
				_wonder.FinishId = (string)settings [("finish")];
			}

		    if (settings.ContainsKey("gallery"))
		    {
		        _wonder.GalleryId = (string)settings[("gallery")];
		    }
		}

		// The flag is reset before the comparison, so choosing the default options again clears
		// it.
		_wonder.WasCustomized = false;
		var defaultWonder = GameContext.Current.DefaultWonders[_wonder.Id];
		if (defaultWonder.FormId != _wonder.FormId ||
            defaultWonder.SizeId != _wonder.SizeId ||
            defaultWonder.FinishId != _wonder.FinishId ||
            defaultWonder.GalleryId != _wonder.GalleryId
		   )
		{
			_wonder.WasCustomized = true;
		}


		var wonderTask = Source.Cell.FindTask (WonderInProgressTaskTemplate.TaskName);
		if (wonderTask != null)
		{
            Global.CustomizeWonderInProgress = true;
            // Tasks are not refreshed during the cancel, because a new build task is created right
            // after.
            Source.Cell.CancelTask(wonderTask, disableTasksRefresh: true);
			var buildEffect = new BuildWonderEffect (_wonder);
			buildEffect.Initialize (new EffectParameters { Source = Source });
			buildEffect.Resolve ();
			Global.CustomizeWonderInProgress = false;
		}
	}
}
