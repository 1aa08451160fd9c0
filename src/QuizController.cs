/*
 * Show clears the last run and draws the questions; Next shows the one at the index equal to the
 * answers given so far, and each button calls Answer with its index, which records it and calls
 * Next again. Once every drawn question has an answer, ShowResults scores them pair by pair and
 * Close runs FinalAction.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The history quiz at the end of a game: up to ten questions drawn at random, one at a time,
/// then the results with one point per right answer. Closing the results runs FinalAction.
/// </summary>
public class QuizController : MonoBehaviour, IDialog
{
    public const int QuestionsCount = 10;

    public GameObject QuestionPanel;
    public Text QuestionLabel;
    public Image QuestionIcon;
    public Button[] AnswerButtons = new Button[0];
    public QuizResultsLayout Results;
    public QuestionDifficulty Difficulty;
    public List<QuestionClass> Questions = new List<QuestionClass>();

    public UnityAction FinalAction;

    private readonly List<QuestionClass> _asked = new List<QuestionClass>();
    private readonly List<int> _answers = new List<int>();

    public void ShowInQueue()
    {
        DialogCoroutine.Run(this);
    }

    public bool IsActive()
    {
        return gameObject.activeSelf;
    }

    public void Show()
    {
        _asked.Clear();
        _answers.Clear();
        // A random sort key shuffles the pool; with fewer than ten questions, all are asked.
        _asked.AddRange(Questions.OrderBy(q => Random.value).Take(QuestionsCount));
        gameObject.SetActive(true);
        Results.gameObject.SetActive(false);
        QuestionPanel.SetActive(true);
        Next();
    }

    public void Answer(int option)
    {
        _answers.Add(option);
        Next();
    }

    private void Next()
    {
        // With no questions drawn, the first call goes straight to the results with a score of 0.
        if (_answers.Count == _asked.Count)
        {
            ShowResults();
            return;
        }
        QuestionClass question = _asked[_answers.Count];
        QuestionLabel.text = LocalizationManager.Get(question.Question);
        QuestionIcon.sprite = question.Icon;
        for (int i = 0; i < AnswerButtons.Length; i++)
        {
            Button button = AnswerButtons[i];
            button.gameObject.SetActive(i < question.Options.Length);
            if (i >= question.Options.Length)
                continue;
            button.GetComponentInChildren<Text>().text = LocalizationManager.Get(question.Options[i]);
            // A copy per pass, because the lambda would otherwise capture the shared loop variable
            // and every button would answer with the final value of i.
            int option = i;
            // Buttons are reused, so old listeners go first; otherwise one click would add one
            // answer per question already shown.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => Answer(option));
        }
    }

    /// <summary>
    /// Each of the achievements QUIZ_0, QUIZ_5 and QUIZ_10 is earned at that score or more.
    /// </summary>
    private void ShowResults()
    {
        QuestionPanel.SetActive(false);
        Results.gameObject.SetActive(true);
        Results.Clean();
        int score = 0;
        for (int i = 0; i < _asked.Count; i++)
        {
            Results.AddQuestion(_asked[i], _answers[i]);
            if (_asked[i].CorrectAnswer == _answers[i])
                score++;
        }
        Results.SetScore(score, Difficulty);
        Results.SetFinalAction(Close);
        // Thresholds are checked separately, so a score of 7 sets QUIZ_0 and QUIZ_5 but not
        // QUIZ_10.
        foreach (int threshold in new[] { 0, 5, 10 })
        {
            if (score >= threshold)
                SteamWrapper.SetAchievement("QUIZ_" + threshold);
        }
    }

    private void Close()
    {
        gameObject.SetActive(false);
        if (FinalAction != null)
            FinalAction();
    }
}
