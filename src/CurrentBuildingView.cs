/*
 * Displays a building task: the worker card, remaining time, production cost, worker count and a
 * tooltip summary, all recomputed from the context in UpdateState. As a card holder, AddWorker and
 * RemoveWorker move WorkersCount within 0..Capacity. Pressing the mouse on a staffed building
 * hands this holder to the CardController, which starts a card move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CurrentBuildingView : ContextView<BuildingTaskContext>, ICardHolder
{
  public TextWithBg TimeLabel;

  public TextWithBg ProductionLabel;

  public Image BuildignIcon;

  public GameObject WorkerCard;

  public TextWithBg WorkersCountLabel;

  public Image WorkerBackground;

  public CardController cardController;

  /// <summary>
  /// Shared by every instance and created once, on the first Start; UpdateState reads it by the
  /// level's animation key.
  /// </summary>
  private static Dictionary<string, RuntimeAnimatorController> Animations;

  public AnimatorOverrideController animatorController;

  public GameObject workerController;

  public TooltipView Tooltip;

  [SerializeField]
  public List<WorkerAnimationEditor> KeysAndAnimations = new List<WorkerAnimationEditor>();

  void Start(){
    // Finds the CardController in the scene; OnMouseDown relies on it.
    cardController = GameObject.FindObjectOfType(typeof(CardController)) as CardController;
    if (Animations == null) {
      Animations = new Dictionary<string, RuntimeAnimatorController>();
    }
  }

  protected override void InitState() {
    base.InitState();
    WorkerCard.SetActive(GetContext().WorkersCount > 0);
    // Uses the level's first cell to choose the worker background; if no cell is found, the
    // current sprite is kept.
    CellContext land = GameContext.Current.FindCell( GetContext().BuildingLevel.Cells[0] );
    if ( land != null )
      this.WorkerBackground.sprite = WorkerBackgroundProvider.GetSprite( land.CellLandType.WorkerBackground );
  }

  protected override void UpdateState(){
    if ( GetContext() == null ) {
      WorkerCard.SetActive(false);
      return;
    }
    
    if(GetContext().WorkersCount>0) 
      WorkerCard.SetActive(true);
    else
      WorkerCard.SetActive(false);

    // A Dictionary indexer throws when the key is absent, so the level's animation key must
    // already be in Animations.
    workerController.GetComponent<Animator>().runtimeAnimatorController = Animations[GetContext().BuildingLevel.Animation];


    // Remaining work is split over the workers and rounded up: Complexity 10, Progress 3 and 2
    // workers give 7/2 = 3.5, shown as 4.
    int z = GetContext().Complexity - GetContext().Progress;

    if (GetContext().WorkersCount > 0) {
      z = Mathf.CeilToInt((float)z / (float)GetContext().WorkersCount);
    }

    TimeLabel.text = z.ToString();



    // With no workers this shows the unit price rounded up; with workers it shows the total cost
    // as a red negative: Price 1.5 with 3 workers gives ceil(4.5) = "-5".
    string s = Mathf.Ceil(GetContext().Price).ToString();
    if (GetContext().WorkersCount > 0) {
      int j = Mathf.CeilToInt(GetContext().Price * (float)GetContext().WorkersCount);
      s = string.Format("<color=red>-{0}</color>", j);
    }
		ProductionLabel.text = s;

    // The count label is hidden when the building holds only one worker.
    WorkersCountLabel.gameObject.SetActive(GetContext().Capacity > 1);

    WorkersCountLabel.text = string.Format("{0}/{1}", GetContext().WorkersCount, GetContext().Capacity);



    System.Text.StringBuilder sb = new System.Text.StringBuilder();
    sb.AppendLine(LocalizationManager.Get("workers_building_descr2", LocalizationManager.Get(this.GetContext().Building.Name)));
    // The price is rounded up before it is multiplied, so Price 1.5, Progress 3 and Complexity 10
    // give 6 of 20.
    int now = Mathf.CeilToInt((float)(this.GetContext().Progress * Mathf.CeilToInt(this.GetContext().Price)));
    int need = Mathf.CeilToInt((float)(this.GetContext().Complexity * Mathf.CeilToInt(this.GetContext().Price)));
    sb.AppendLine(LocalizationManager.Get("workers_uni_progress", now, need));
    // The duration is the rounded per-worker time z computed above, not the raw remaining work.
    sb.AppendLine(LocalizationManager.Get("workers_uni_duration", z));
    sb.Append(LocalizationManager.Get("workers_uni_productivity", Mathf.CeilToInt(this.GetContext().Price)));
   

    // The line break is added here because the productivity line was appended without one.
    if ( GetContext().Capacity > 1 )
      sb.Append( "\n" + LocalizationManager.Get("workers_uni_limit", GetContext().Capacity) );
        
    Tooltip.text = sb.ToString();
  }

  void OnMouseDown(){
    // An empty building can't be dragged from.
    if(GetContext() != null && GetContext().WorkersCount>0){
      cardController.OnStartMoving(this);
    }
  }

  /// <summary>
  /// Returns true only when there was room and WorkersCount reads back higher after the increment.
  /// </summary>
  public bool AddWorker(){
    bool f = false;
    if( GetContext()!=null){
      if(GetContext().WorkersCount < GetContext().Capacity){

        int workersCount = GetContext().WorkersCount;

        GetContext().WorkersCount++;

        if(workersCount < GetContext().WorkersCount) 
          f = true;
      }
    }
    return f;
  }

  /// <summary>
  /// Returns true only when a worker was present and WorkersCount reads back lower after the
  /// decrement.
  /// </summary>
  public bool RemoveWorker(){
    bool f =false;

    if ( GetContext () != null && GetContext().WorkersCount >0){
      int workersCount = GetContext().WorkersCount;
      GetContext().WorkersCount --;
      if(workersCount> GetContext().WorkersCount)
        f = true;
    }
    return f;
  }
}
