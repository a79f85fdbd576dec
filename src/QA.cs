/*
 * Asks a yes-or-no question about the newest card each time the quiz opens, and grants one seed of
 * that card's tree for a right answer.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 卡片问答：就最新的卡片问一道是非题，答对得一颗该树的种子
/// </summary>
public class QA : MonoBehaviour
{
    public static QA instance;

    public Text question;
    [Tooltip("答对后打开的窗口")]
    public GameObject rightPanel;

    private Card card;
    private int answer;//1是，2否

    void Awake()
    {
        if (instance == null)
            instance = this;
    }

    void OnEnable()
    {
        card = null;
        answer = 0;
        question.text = "";
        // The newest of the new cards comes first, else the last owned card; with neither, the
        // question stays empty.
        if (CardMaster.newCards.Count > 0)
            card = CardMaster.newCards[CardMaster.newCards.Count - 1];
        else if (CardMaster.all_my_cards.Count > 0)
            card = CardMaster.all_my_cards[CardMaster.all_my_cards.Count - 1];
        if (card == null)
            return;

        string[] qa = AddCard.instance.GetQAFromCard(card);
        if (qa.Length == 0 || qa[0] == "")
            return;
        // Each entry holds a question and its answer separated by a semicolon, so an entry ending
        // in ;2 makes No the right reply.
        string[] pick = qa[Random.Range(0, qa.Length)].Split(';');
        question.text = pick[0];
        answer = int.Parse(pick[1]);
    }

    public Card CurrentCard()
    {
        return card;
    }

    public void Answer(int choice)
    {
        // A wrong answer, or any answer when no question was set (answer 0), closes the quiz.
        if (card != null && answer != 0 && choice == answer)
        {
            SeedMaster.instance.AddOneSeed(card.my_tree);
            rightPanel.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
