/*
 * Runs the out-of-run screens: a shop or starting-selection bar of trinket cards, the shop
 * buttons, the backpack, the quick menu, the win/lose panel, the log scroll and an info panel that
 * follows the cursor. Public enter and exit methods start coroutines that chain DOTween moves with
 * fixed waits, so cards slide in one after another and leave before the bar shrinks. The trinkets
 * list holds the cards on display, and exitTrinkets empties it. randomCountIncrement notes two per
 * generated card and is added into gameHandler.randomCount when the cards are dismissed. Overlays
 * record themselves in gameHandler.Phase with a prefix word, which their exit methods strip off
 * again.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using Newtonsoft.Json.Linq;
using DG.Tweening;
public class ShopUI : MonoBehaviour
{
    public RectTransform shopBar;
    /// <summary>
    /// Cards on display, in creation order; they stay here until exitTrinkets has slid them all
    /// away.
    /// </summary>
    public List<RectTransform> trinkets = new List<RectTransform> ();
    public GameObject TrinketPrefab;
    public GameHandler gameHandler;
    public GameObject Starting;
    public GameObject Trinkets;
    public int baseRefreshCost = 3;
    public RectTransform Refresh;
    public RectTransform NxtRound;
    public RectTransform BackpackGrid;
    public RectTransform Bb;
    public RectTransform infoObj;
    private RectTransform self;
    public RectTransform QuickMenu;
    public PlrControls plrControls;
    /// <summary>
    /// Target pivot for infoObj, recomputed in LateUpdate from the quadrant the panel sits in.
    /// </summary>
    int windowPivotY = 1;
    int windowPivotX = 0;
    /// <summary>
    /// Set while a pivot tween runs, so LateUpdate does not start overlapping animateInfo
    /// coroutines.
    /// </summary>
    bool tweening = false;
    public RectTransform WinLose;
    public RectTransform Logscroll;
    public Text Version;
    public GameObject trinketBackpackPrefab;
    bool logToggled = false;
    /// <summary>
    /// Two per card in the current batch; it is folded into gameHandler.randomCount on exit or
    /// refresh and then replaced or zeroed.
    /// </summary>
    public int randomCountIncrement = 0;
    void Start()
    {
        self = GetComponent<RectTransform>();

        Version.text = "V" + Application.version;
    }
    void Update()
    {

        if (infoObj.gameObject.activeInHierarchy == true)
        {
            // The panel follows the mouse every frame, offset by half this panel's size plus 5
            // units.
            Vector2 pos = plrControls.MousePos;

            float objWidth = self.sizeDelta.x / 2;
            float objHeight = self.sizeDelta.y / 2;

            infoObj.localPosition = new Vector3(pos.x - objWidth + 5, pos.y - objHeight + 5, 0);
        }
    }
    void LateUpdate()
    {
        if (infoObj.gameObject.activeInHierarchy == true)
        {
            // A pivot of 1 anchors the panel by its right or top edge, so in the right or upper
            // half it opens toward the centre.
            if (infoObj.localPosition.x > 0)
            {
                windowPivotX = 1;
            }
            else
            {
                windowPivotX = 0;
            }
            if (infoObj.localPosition.y > 0)
            {
                windowPivotY = 1;
            }
            else
            {
                windowPivotY = 0;
            }

            // A new tween starts only when the pivot differs from the target and no tween is
            // running.
            if (infoObj.pivot != new Vector2(windowPivotX, windowPivotY) && tweening == false)
            {
                tweening = true;
                StartCoroutine(animateInfo());
            }
        }
    }
    IEnumerator animateInfo()
    {
        if (infoObj.gameObject.activeInHierarchy == true)
        {
            infoObj.DOPivot(new Vector2(windowPivotX, windowPivotY), 0.50F);
            // The 0.55 s wait outlasts the 0.5 s tween, so the flag clears only after the pivot
            // has settled.
            yield return new WaitForSeconds(0.55f);
            tweening = false;
        }
        else
        {
            // If the panel is hidden, the flag is still cleared, so a later pivot change can start
            // a tween again.
            tweening = false;
        }

    }
    public void refreshShop()
    {
        StartCoroutine(refreshShopping());
    }
    public void enterStarting(int trinketAmount)
    {
        StartCoroutine(enterStart(trinketAmount));
    }
    public void enterShopping(int trinketAmount)
    {
        StartCoroutine(enterShop(trinketAmount));
    }
    public void exitStarting()
    {
        StartCoroutine(exitStart());
    }
    public void exitShopping()
    {
        StartCoroutine(exitShop());
    }
    IEnumerator exitStart()
    {
        yield return new WaitForSeconds(0.6f);
        int TrinketAmt = trinkets.Count;
        // The increment from the starting batch is applied before the cards slide out and is then
        // reset.
        gameHandler.randomCount += randomCountIncrement;
        randomCountIncrement = 0;
        StartCoroutine(exitTrinkets());
        // Waits 0.25 s per card before shrinking the bar, so with 4 cards the bar starts to close
        // after 1 s.
        yield return new WaitForSeconds(0.25f * TrinketAmt);
        exitMainBar();
        yield return new WaitForSeconds(0.75f);
    }
    IEnumerator exitShop()
    {
        int TrinketAmt = trinkets.Count;
        exitShopBtns();
        StartCoroutine(exitTrinkets());
        yield return new WaitForSeconds(0.25f * TrinketAmt);
        exitMainBar();
        yield return new WaitForSeconds(0.75f);
        // Folded in only after every animation, just before the next round is selected and
        // started.
        gameHandler.randomCount += randomCountIncrement;
        randomCountIncrement = 0;
        gameHandler.SelectAndStartRound();
    }
    IEnumerator enterStart(int trinketAmount)
    {
        enterMainBar();
        yield return new WaitForSeconds(1f);
        randomCountIncrement = 2 * trinketAmount;
        GenerateTrinket(trinketAmount);
    }
    IEnumerator enterShop(int trinketAmount)
    {
        // The price rises by 2 per past refresh: with refreshCount 2 and base 3 the button reads
        // "Refresh : 7G".
        Refresh.GetComponentInChildren<Text>().text = string.Format("Refresh : {0}G", gameHandler.refreshCount * 2 + baseRefreshCost);
        enterMainBar();
        yield return new WaitForSeconds(1f);
        enterShopBtns();
        yield return new WaitForSeconds(0.5f);
        randomCountIncrement = 2 * trinketAmount;
        GenerateTrinket(trinketAmount);
    }
    public void GenerateTrinket(int amount)
    {
        StartCoroutine(TrinketGeneration(amount));
    }
    IEnumerator TrinketGeneration(int amount)
    {        
        // The space left after all cards is split into amount+1 equal gaps. With a width of 1000,
        // cards 200 wide and amount 3, the gaps are 100 and the card centres land at -300, 0 and
        // 300.
        float width = GetComponent<RectTransform>().sizeDelta.x;
        float containerWidth = width;
        float trinketWidth = (TrinketPrefab.GetComponent<RectTransform>().sizeDelta.x * amount);
        containerWidth = containerWidth - trinketWidth;

        float spacing = containerWidth / (amount + 1);
        float currentX = (width / -2) + spacing;

        for (int i = 0; i < amount; i++)
        {
            // Each card draws from gameHandler.r. Its rarity name maps to a number, and that
            // number selects both the colour and the cost.
            KeyValuePair<string, Dictionary<string, string>> Trinket = TriketsInfo.GetRandomTrinket(gameHandler.r);
            string RarityTitle = Trinket.Value.GetValueOrDefault("Rarity");
            int RarityNumber = TrinketsRarities.keys.GetValueOrDefault(RarityTitle);
            Color RarityColor = (Color)TrinketsRarities.Rarities.GetValueOrDefault(RarityNumber).GetValueOrDefault("Color");



            GameObject TrinketCard = Instantiate(TrinketPrefab, Trinkets.transform);
            RectTransform CardRect = TrinketCard.GetComponent<RectTransform>();
            // New cards start at twice the panel width to the right and then slide to their slot.
            CardRect.localPosition = gameHandler.Vector3New((int)width * 2, 0, 0);
            trinkets.Add(CardRect);




            Text TrTitle = CardRect.Find("TrinketTitle").GetComponent<Text>();
            Text TrType = CardRect.Find("TriggerType").GetComponent<Text>();
            Text Description = CardRect.Find("Description").GetComponent<Text>();
            Text Pros = CardRect.Find("Pros").GetComponent<Text>();
            Text Cons = CardRect.Find("Cons").GetComponent<Text>();
            Text Cost = CardRect.Find("Cost").GetComponent<Text>();
            Image Rarity = CardRect.Find("Rarity").GetComponent<Image>();
            Image TrImage = CardRect.Find("TrinketImage").GetComponent<Image>();
            Sprite TrSprite = Resources.Load<Sprite>(Trinket.Value.GetValueOrDefault("Image"));


            TrTitle.text = Trinket.Value.GetValueOrDefault("Title");
            TrType.text = Trinket.Value.GetValueOrDefault("TriggerType");
            Description.text = Trinket.Value.GetValueOrDefault("Description");
            Pros.text = Trinket.Value.GetValueOrDefault("Pros");
            Cons.text = Trinket.Value.GetValueOrDefault("Cons");
            TrImage.sprite = TrSprite;
            Rarity.color = RarityColor;

            // The rarity colour is set again at the end of the frame as well as right now.
            StartCoroutine(failSafe(Rarity, RarityColor));
            int amt = (int)TrinketsRarities.Rarities.GetValueOrDefault(RarityNumber).GetValueOrDefault("Cost");
            Cost.text = (string.Format("<color=#ffffffff>{0}</color><size=50>G</size>", amt));
            // During starting selection the cards are free, so the price label is hidden.
            if(gameHandler.Phase == "Starting Selection")
            {
                Cost.gameObject.SetActive(false);
            }
            // The card keeps only the trinket key; other code can look the trinket up from it.
            CardRect.GetComponent<TrinketGUI>().Trinket_ID = Trinket.Key;

            // Tweens the card to its slot centre, then moves the cursor past the card and one gap.
            // Each card follows 0.5 s after the last.
            CardRect.DOLocalMove(gameHandler.Vector3New(currentX + CardRect.sizeDelta.x/2, 0, 0), 0.75f);
            currentX += CardRect.sizeDelta.x + spacing;
            yield return new WaitForSeconds(0.5f);
        }
    }
    IEnumerator failSafe(Image img, Color color)
    {
        yield return new WaitForEndOfFrame();
        img.color = color;
    }
    void exitShopBtns()
    {
        Refresh.DOLocalMove(gameHandler.V3Scale(transform, gameHandler.Vector3New(-2f, 1f, 0f), gameHandler.Vector3New(0f, 150f, 0f)), 0.75f);
        NxtRound.DOLocalMove(gameHandler.V3Scale(transform, gameHandler.Vector3New(2f, 1f, 0f), gameHandler.Vector3New(0f, 150f, 0f)), 0.75f);
    }
    void enterShopBtns()
    {
        Refresh.DOLocalMove(gameHandler.V3Scale(transform, gameHandler.Vector3New(0.35f, 1f, 0f), gameHandler.Vector3New(0f, 150f, 0f)), 0.75f);
        NxtRound.DOLocalMove(gameHandler.V3Scale(transform, gameHandler.Vector3New(0.65f, 1f, 0f), gameHandler.Vector3New(0f, 150f, 0f)), 0.75f);
    }
    void enterMainBar()
    {
        RectTransform rt = Starting.GetComponent<RectTransform>();
        rt.DOSizeDelta(new Vector2 (48f, 157f), 0.75f);
    }
    void exitMainBar()
    {
        RectTransform rt = Starting.GetComponent<RectTransform>();
        rt.DOSizeDelta(new Vector2(48f, 0f), 0.75f);

    }
    IEnumerator exitTrinkets()
    {
        
        // Iterates over a snapshot taken at the start, and each card slides left 0.35 s after the
        // previous one.
        foreach (var t in trinkets.ToArray())
        {
            t.DOLocalMove(gameHandler.Vector3New(-2000, 0, 0), 0.25f);
            yield return new WaitForSeconds(0.35f);

        }
        // Destroyed only after every card has been sent off, and then the list is cleared.
        trinkets.ForEach(t => { Destroy(t.gameObject); });
        trinkets.Clear();
    }



    IEnumerator refreshShopping()
    {

        // The old batch's increment is applied before it is replaced with two per card for the new
        // batch.
        gameHandler.randomCount += randomCountIncrement;
        Refresh.GetComponentInChildren<Text>().text = string.Format("Refresh : {0}G", gameHandler.refreshCount * 2 + baseRefreshCost);
        // The button stays disabled through the whole swap, so refreshes cannot overlap.
        Refresh.GetComponent<Button>().interactable = false;
        int trinketAmount = trinkets.Count;
        Debug.Log(string.Format("Amount refreshed : {0}", trinketAmount));
        randomCountIncrement = 2 * trinketAmount;
        StartCoroutine(exitTrinkets());
        // Waits 0.35 s per card plus 1 s for the exit slides before new cards are made. The second
        // wait covers their 0.5 s-per-card entry.
        yield return new WaitForSeconds((0.35f * trinketAmount) + 1f);
        GenerateTrinket(trinketAmount);
        yield return new WaitForSeconds((0.5f * trinketAmount) + 1);
        Refresh.GetComponent<Button>().interactable = true;
    }

    public void enterBackpack()
    {
        // Works only from the plain "Game" or "Shop" phase. The phase becomes "Backpack Game" or
        // "Backpack Shop".
        if(!(gameHandler.Phase == "Game" || gameHandler.Phase == "Shop")) { return; }

        var phase = "";
        switch (gameHandler.Phase) {
            case "Game":
                phase = "Backpack Game";
                break;
            case "Shop":
                phase = "Backpack Shop";
                break;
        }

        gameHandler.Phase = phase;
        Bb.DOLocalMove(gameHandler.Vector3New(0, -self.sizeDelta.y / 2), 1);
    }

    public void exitBackpack()
    {
        Debug.Log("exit");
        // Restores the phase by keeping the second word, so "Backpack Shop" becomes "Shop"; a
        // one-word phase stays as it is.
        string[] words = gameHandler.Phase.Split(' ');
        string phase = (words.Length > 1) ? words[1] : gameHandler.Phase;
        gameHandler.Phase = phase;

        Bb.DOLocalMove(gameHandler.V3Scale(transform, gameHandler.Vector3New(0.5f, 0), gameHandler.Vector3New(0, 0)), 1);
    }

    public void enterQM()
    {
        if (gameHandler.Phase == "Game" || gameHandler.Phase == "Shop")
        {
            // Prefixes the phase the same way the backpack does, so exitQM can strip it off by
            // splitting on the space.
            gameHandler.Phase = "QuickMenu " + gameHandler.Phase;
            QuickMenu.DOLocalMove(gameHandler.Vector3New(0f, 0f), 0.75f);
        }
    }
    public void exitQM()
    {
        string[] words = gameHandler.Phase.Split(' ');
        string phase = (words.Length > 1) ? words[1] : gameHandler.Phase;
        gameHandler.Phase = phase;

        QuickMenu.DOLocalMove(gameHandler.Vector3New(0, -self.sizeDelta.y), 0.75f);
    }

    public void AddTrinketToInventory(string trinketID)
    {
        GameObject ti = Instantiate(trinketBackpackPrefab, BackpackGrid);
        TrinketIcons trinketIcon = ti.GetComponent<TrinketIcons>();
        trinketIcon.setSprite(trinketID);
        // Each backpack icon gets the shared hover panel, the same infoObj that Update positions.
        trinketIcon.trinketInfo = infoObj.gameObject;
    }

    public void enterWL()
    {
        WinLose.DOLocalMove(gameHandler.Vector3New(0f, 0f), 0.75f);
    }
    public void exitWL()
    {
        WinLose.DOLocalMove(gameHandler.Vector3New(0, -self.sizeDelta.y), 0.75f);
    }
    public void GameOverText(string Title, string Desc, string BtnText)
    {
        // The title is written to both the "Title" object and its child of the same name.
        GameObject Background = WinLose.transform.Find("Title").gameObject;
        GameObject TitleObject = Background.transform.Find("Title").gameObject;
        GameObject DescObject = WinLose.transform.Find("Text").gameObject;
        GameObject BtnTextObject = WinLose.transform.Find("NextRound/NotShadow").gameObject;

        Text BackgroundText = Background.GetComponent<Text>();
        Text TitleText = TitleObject.GetComponent<Text>();

        BackgroundText.text = Title;
        TitleText.text = Title;

        DescObject.GetComponent<Text>().text = Desc;
        BtnTextObject.GetComponent<Text>().text = BtnText;
    }

    public void toggleLog()
    {
        // When logToggled is true this calls enterLog, and the flag flips after every call.
        if (logToggled == true)
        {
            enterLog();
        }
        else
        {
            exitLog();
        }
        logToggled = !logToggled;
    }

    public void enterLog() 
    {
        // Only the pivot is tweened: y 0 shows the scroll, y 1.05 hides it, and leaveLog uses y 2.
        Logscroll.DOPivot(new Vector2(1, 0), 0.75f);
    }
    public void exitLog()
    {
        Logscroll.DOPivot(new Vector2(1, 1.05f), 0.75f);
    }
    public void leaveLog()
    {
        Logscroll.DOPivot(new Vector2(1, 2), 0.75f);
    }
}
