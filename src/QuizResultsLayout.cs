/*
 * Builds the quiz results screen. Each answered question gets an icon with a green or red
 * background and a tooltip giving the correct answer, plus the chosen one if it differs. Then
 * comes a row of ten score icons with the unearned ones greyed out, a score label, a verdict
 * comment and a sound chosen by score. SetScore also stores the texts, icon and score in
 * ScreenshotTaker's static fields, and the share button asks ScreenshotTaker for a quiz result
 * share. Clean empties both containers so the screen can be filled again.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class QuizResultsLayout : MonoBehaviour
{
    public Text Header;
    public Text QuestionsHeader;
    public Text ResultsHeader;
    public Text ScoreLabel;
    public Text CommentLabel;

    public GameObject QuestionsContainer;

    public GameObject ScoresContainer;
    public GameObject ScoreIconPrefab;

    public Sprite RedBackground;
    public Sprite GreenBackground;
    public Sprite GoldBackground;
    public Material GrayscaleMaterial;
    public TooltipView QuestionsTooltip;

    public Button QuitButton;
    public Button ShareButton;

    public AudioClip Score10;
    public AudioClip Score8;
    public AudioClip Score5;
    public AudioClip Score0;

    void OnEnable()
    {
        // Removing first keeps repeated enabling from adding ShareResults more than once.
        this.ShareButton.onClick.RemoveAllListeners();
        this.ShareButton.onClick.AddListener(this.ShareResults);
    }

    public void Clean()
    {
        this.QuestionsContainer.DeleteAllChildrenImmediate();
        this.ScoresContainer.DeleteAllChildrenImmediate();
    }

    public void SetFinalAction(UnityEngine.Events.UnityAction action)
    {
        this.QuitButton.onClick.RemoveAllListeners();
        this.QuitButton.onClick.AddListener(action);
    }

    public void AddQuestion(QuestionClass question, int selectedAnswer)
    {
        var go = Instantiate(this.ScoreIconPrefab);
        var layout = go.GetComponent<ScoresIconView>();

        layout.Background.sprite = question.CorrectAnswer == selectedAnswer ? this.GreenBackground : this.RedBackground;
        layout.Icon.sprite = question.Icon;
        layout.Tooltip = this.QuestionsTooltip;

        var sb = new StringBuilder();
        sb.AppendLine(LocalizationManager.Get(question.Question));
        sb.Append(LocalizationManager.Get("ui_quiz_correct_answer", LocalizationManager.Get(question.Options[question.CorrectAnswer])));
        // The chosen-answer line is added only for a wrong answer; selectedAnswer is used there as
        // an index into question.Options.
        if (selectedAnswer != question.CorrectAnswer)
        {
            sb.AppendLine();
            sb.Append(LocalizationManager.Get("ui_quiz_selected_answer",
                LocalizationManager.Get(question.Options[selectedAnswer])));
        }

        layout.TooltipText = sb.ToString();

        go.transform.SetParent(this.QuestionsContainer.transform);
        // Scale is reset after reparenting, since SetParent keeps world scale by default and could
        // leave the icon scaled by the container.
        go.transform.localScale = Vector3.one;
    }

    public void AddScoreIcon(Sprite iconSprite, bool enabled)
    {
        var go = Instantiate(this.ScoreIconPrefab);
        var layout = go.GetComponent<ScoresIconView>();

        layout.Background.sprite = this.GoldBackground;
        layout.Icon.sprite = iconSprite;
        // A null material makes the Image use its default material, so enabled icons keep their
        // colours and disabled ones are grey.
        var material = enabled ? null: this.GrayscaleMaterial;
        layout.Icon.material = material;
        layout.Background.material = material;

        go.transform.SetParent(this.ScoresContainer.transform);

        go.transform.localScale = Vector3.one;
    }

    public void SetScore(int score, QuestionDifficulty difficulty)
    {
        Sprite sprite = null;
        string label = null;
        switch (difficulty)
        {
            case QuestionDifficulty.Easy :
                sprite = IconProvider.GetIcon("icon_scarab_2");
                label = LocalizationManager.Get("ui_quiz_score_label_scarab");
                break;
            case QuestionDifficulty.Normal : 
                sprite = IconProvider.GetIcon("icon_pyramid_true");
                label = LocalizationManager.Get("ui_quiz_score_label_pyramid");
                break;
            case QuestionDifficulty.Hard :
                sprite = IconProvider.GetIcon("icon_sphinx");
                label = LocalizationManager.Get("ui_quiz_score_label_sphinx");
                break;
        }

        // There are always ten icons: the first score of them are in full colour and the rest are
        // grey. For example, score 7 gives 7 coloured and 3 grey.
        for (int i = 0; i < 10; i++)
        {
            AddScoreIcon(sprite, i < score);
        }

        PlayScoreSound(score);

        ScoreLabel.text = LocalizationManager.Get("ui_quiz_score_label", score, label);
        // Picks the comment key by score, with 0 mapped to the key for 1: score 0 reads
        // quiz_final1 and score 6 reads quiz_final6.
        CommentLabel.text = LocalizationManager.Get("quiz_final" + (score > 0 ? score : 1));

        ScreenshotTaker.QuizResultTotalText = ScoreLabel.text;
        ScreenshotTaker.QuizResultVerdictText = CommentLabel.text;
        ScreenshotTaker.ScarabIcon = sprite;
        ScreenshotTaker.QuizScore = score;
    }

    private void PlayScoreSound(int score)
    {
        if (SoundController.Instance == null)
        {
            return;
        }
        // Thresholds: 10 plays Score10, 8 or 9 play Score8, 5 to 7 play Score5, and 4 or less play
        // Score0.
        var clip = Score0;
        if (score == 10)
        {
            clip = Score10;
        }
        else if (score > 7)
        {
            clip = Score8;
        }
        else if (score > 4)
        {
            clip = Score5;
        }

        SoundController.Instance.PlayButton(clip);
    }

    private void ShareResults()
    {
        ScreenshotTaker.Share(ScreenshotTaker.ShareType.QuizResult);
    }
}
