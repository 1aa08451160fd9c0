using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Events
{
  /// <summary>
  /// Base of the wonder quests: builds the wonders of _pyramids in order, each on its city cell or,
  /// without one, on its Egypt cell. It ends when all are built, paying _reward (key, amount per
  /// wonder, resource icon), or when Duration runs out.
  /// </summary>
  public class WonderQuest : GameEvent
  {
    protected Dictionary<string, string[]> _pyramids;
    protected string[] _reward;
    protected int _pyramidIndex;
    protected string _targetCellId;
    public string QuestName;

    // Wonders live in the game model, so the quest saves only their ids.
    private Guid _currentWonderId;
    private Dictionary<string, Guid> _completedWonders = new Dictionary<string, Guid>();

    [JsonIgnore]
    protected CellContext _targetCell
    {
      get { return GC.GetCell(_targetCellId); }
      set { _targetCellId = value != null ? value.ID : null; }
    }

    [JsonIgnore]
    public Wonder CurrentWonder
    {
      get { return Model.GetByID(_currentWonderId) as Wonder; }
      set { _currentWonderId = value != null ? value.ModelID : Guid.Empty; }
    }

    // TaskTemplate.RestoreTask links the task again after a load.
    [JsonIgnore]
    public CellTask CurrentWonderTask { get; set; }

    protected virtual void CreatePyramidTask()
    {
      var pyramidId = _pyramids.Keys.ToArray()[_pyramidIndex];
      var cells = _pyramids[pyramidId];
      _targetCell = string.IsNullOrEmpty(cells[0]) ? GC.Egypt.Cells[cells[1]] : GC.City.Cells[cells[0]];
      UI.MoveCameraTo(_targetCell, 1f);

      CurrentWonder = GC.GetUserWonder(pyramidId);
      TaskTemplate.CreateTaskFrom(new CreateWonderTaskTemplate(CurrentWonder), _targetCell, task =>
      {
        task.Visible = false;
        task.Activated = false;
        PlaySoundInQueue(EventSoundType.TaskPositive, true);
        UI.FadeInTaskIcon(_targetCell, task);
      }, false);
    }

    public void BeginNextWonder()
    {
      if (State == EventState.Run && _pyramidIndex < _pyramids.Count)
        CreatePyramidTask();
    }

    public Wonder FindCompletedWonder(string wonderId)
    {
      Guid id;
      return _completedWonders.TryGetValue(wonderId, out id) ? Model.GetByID(id) as Wonder : null;
    }

    public void CompleteCurrentWonderBase(IEffectSource source)
    {
      var wonder = CurrentWonder;
      _completedWonders[wonder.Id] = wonder.ModelID;
      // Instant building and an aborted wonder have been completed by their callers already.
      if (!wonder.Incompleted && !source.Cell.HasTask(wonder.Id))
      {
        var effect = new CompleteWonderEffect(wonder);
        effect.Initialize(new EffectParameters { Source = source });
        effect.ResolveInQueue(this);
      }
      CompleteCurrentWonder();
    }

    /// <summary>
    /// The wonder's final event, if any, calls BeginNextWonder when it is done.
    /// </summary>
    public virtual void CompleteCurrentWonder()
    {
      var finalEventId = GC.DefaultWonders[_pyramids.Keys.ToArray()[_pyramidIndex]].FinalEventId;
      if (string.IsNullOrEmpty(finalEventId))
        UI.ExecuteInQueue("BeginNextWonder");
      else
      {
        if (finalEventId == "AnyPyramidCompleted")
          GC.Events[finalEventId].Set("SourceEventId", ID);
        GC.RunEvent(finalEventId);
      }
      CurrentWonderTask = null;
      _pyramidIndex++;
    }

    public void ShowDialogCompleted()
    {
      var wonderId = CurrentWonder.Id;
      PlaySoundInQueue(EventSoundType.Positive, true);
      UI.CreateDialog(this, LM.Get("wonder_completed_notification", LM.Get(Global.GetWonderTitleId(wonderId))),
        LM.Get("wonder_completed_text_" + wonderId, 1), "priests_offering_dead", "top");
      UI.AddCloseButton();
      UI.ShowDialog();
      UI.ExecuteInQueue("BeginNextWonder");
    }

    public override void Step()
    {
      Duration--;
    }

    public override bool IsEnded()
    {
      return _pyramidIndex >= _pyramids.Count || base.IsEnded();
    }

    public override void End()
    {
      if (Global.InProgressWonderQuestId == ID)
        Global.InProgressWonderQuestId = string.Empty;
      // A last wonder finished on the final turn counts, though its completion comes later.
      var lastDone = CurrentWonderTask != null && CurrentWonderTask.Progress >= CurrentWonderTask.Complexity;
      if (_pyramidIndex + (lastDone ? 1 : 0) >= _pyramids.Count)
      {
        EndSuccess();
        return;
      }
      _targetCell.CancelTask(_targetCell.FindTask(CreateWonderTaskTemplate.TaskName), silentMode: true);
      _targetCell.CancelTask(_targetCell.FindTask(WonderInProgressTaskTemplate.TaskName), silentMode: true);
      PlaySoundInQueue(EventSoundType.Negative, true);
      UI.CreateDialog(this, LM.Get("wonder_quest_failed_title"),
        LM.Get("wonder_quest_failed_text", _pyramids.Count - _pyramidIndex, _reward[1], _reward[2]), Global.GetUnhappyFresco());
      UI.AddCloseButton();
      UI.ShowDialog();
    }

    public virtual void EndSuccess()
    {
      var rewardAmount = _pyramids.Count * int.Parse(_reward[1]);
      GC.ResourcesContext[Consts.Resource.IconToResource[_reward[2]]].Count += rewardAmount;
      PlaySoundInQueue(EventSoundType.Positive, true);
      UI.CreateDialog(this, LM.Get("wonder_quest_success_title"), LM.Get("wonder_quest_success_text", _pyramids.Count, rewardAmount, _reward[2]), "happy-4");
      UI.AddCloseButton();
      UI.ShowDialog();
    }
  }
}
