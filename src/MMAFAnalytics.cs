/*
 * Turns game events into calls to two analytics services: Adjust events, plain or carrying
 * revenue, and GameAnalytics design, resource, business, progression and error events. Public
 * methods build colon-separated event keys or pick a token and currency, then pass them to the
 * private helpers at the end, which make the SDK calls. Several public methods send to more than
 * one helper; TrainingStart, for example, sends an Adjust event, a training design event, an
 * Adjust revenue event and a resource sink. Most trace logging is gated on AllowLogs.
 */
using System;
using com.adjust.sdk;
using UnityEngine;

public class MMAFAnalytics : Singleton<MMAFAnalytics>
{
    private const string AdjustAchievement          = "ADJUST_TOKEN_ACHIEVEMENT";
    private const string AdjustTournamentEnter      = "ADJUST_TOKEN_TOURNAMENT_ENTER";
    private const string AdjustTrainingStarted      = "ADJUST_TOKEN_TRAINING_STARTED";
    private const string AdjustRegistered           = "ADJUST_TOKEN_REGISTERED";
    private const string AdjustHardSpent            = "ADJUST_TOKEN_HARD_SPENT";
    private const string AdjustSoftSpent            = "ADJUST_TOKEN_SOFT_SPENT";
    private const string AdjustRealSpent            = "ADJUST_TOKEN_REAL_SPENT";
    private const string AdjustTutorial             = "ADJUST_TOKEN_TUTORIAL";
    private const string AdjustFightStart           = "ADJUST_TOKEN_FIGHT_START";
    private const string AdjustStoreVisit           = "ADJUST_TOKEN_STORE_VISIT";
    private const string AdjustShare                = "ADJUST_TOKEN_SHARE";
    private const string AdjustRate                 = "ADJUST_TOKEN_RATE";


    /// <summary>
    /// Gates only the Debug.Log traces, and events are sent either way; as declared it is false, so
    /// those traces never run.
    /// </summary>
    private static readonly bool AllowLogs = false;
 
    /// <summary>
    /// Logs a store purchase as a resource sink keyed by the variation id, then as Adjust currency
    /// spend using the same cost type and price.
    /// </summary>
    public void ItemPurchase(BrowseableVariant item)
    {
        SendGAEconomyKey(true, item.Variation.Cost.Type, item.Variation.Cost.Price, "store", item.Variation.Id);
        SpentCurrency(item.Variation.Cost.Type, item.Variation.Cost.Price);
    }

    public void FighterBought(int cost, int index)
    {
        // Always charged in Hard currency; the slot index becomes the item id, so index 2 is
        // reported as "slot2".
        SpentCurrency(CurrencyType.Hard, cost);
        SendGAEconomyKey(true, CurrencyType.Hard, cost, "additionalFighters", "slot" + index);
    }
    
    public void TrainingStart(TrainingSession session)
    {
        SendAdjustKey(AdjustTrainingStarted);
        // Builds a key such as training:start:<discipline type>:<session id> through Training.
        Training("start:" + session.Discipline.Type + ":" + session.Id);
        SpentCurrency(session.Cost.Type, session.Cost.Price);
        SendGAEconomyKey(true, session.Cost.Type, session.Cost.Price, "startTraining", session.Id);
    }

    public void FightStart(string area)
    {
        SendAdjustKey(AdjustFightStart);
        SendGADesignKey("fight:start:" + area);
    }

    public void FightSkipped(string area)
    {
        SendGADesignKey("fight:skipped:" + area);
    }

    public void FightEnd(Match match, int earnings)
    {
        SendGADesignKey("fight:complete:" + match.Location);
        // Earnings are reported as a Soft currency source, the opposite flow direction from the
        // spends above.
        SendGAEconomyKey(false, CurrencyType.Soft, earnings, "fightReward", match.Type.ToString());
    }

    public void StoreVisit()
    {
        SendGADesignKey("store:start");
        SendAdjustKey(AdjustStoreVisit);
    }

    public void RateApp()
    {
        SendAdjustKey(AdjustRate);
    }

    public void TutorialComplete()
    {
        SendAdjustKey(AdjustTutorial);
    }

    public void Tutorial(string state)
    {
        SendGADesignKey("tutorial:" + state);
    }

    public void FighterCreation(string state)
    {
        SendGADesignKey("fighterCreation:" + state);
    }

    public void SpentCurrency(CurrencyType type, int amount)
    {
        // Hard spends go to the hard-spent token, and every other type, Energy included, goes to
        // the soft-spent token. The currency string attached to the revenue is the enum name from
        // ToString.
        SendAdjustRevenueKey(type == CurrencyType.Hard ? AdjustHardSpent : AdjustSoftSpent, amount, type.ToString());
    }

    public void PurchaseEnergy(int cost, int energyGained)        
    { 
        // An energy purchase is two resource events: Hard currency leaving as a sink and Energy
        // arriving as a source, both with the same item id.
        SendGAEconomyKey(true, CurrencyType.Hard, cost, "energyPurchase", "energy");
        SendGAEconomyKey(false, CurrencyType.Energy, energyGained, "purchaseScreen", "energy");
    }

    /// <summary>
    /// Reports only the currency gained, as a source; no spend or Adjust event is sent here.
    /// </summary>
    public void PurchaseCurrency(string id, CurrencyType type, int amount) { SendGAEconomyKey(false, type, amount, "purchaseScreen", id); }

    public void PurchaseSoftCurrency(string id, int cost) {
        SendGAEconomyKey(true, CurrencyType.Hard, cost, "purchaseScreen", id);
        SpentCurrency(CurrencyType.Hard, cost);
    }

    public void ShareButton(bool withCash, int value)
    {
        // With cash, the awarded value travels on the design event; in both cases the Adjust share
        // event follows.
        if (withCash)
            Button("sharing:cashAwarded", value);
        else
            Button("sharing:noCash");
        SendAdjustKey(AdjustShare);
    }

    public void Button(string text) { SendGADesignKey("button:" + text); }
    public void Button(string text, int value) { SendGADesignKey("button:" + text, value); }

    public void SceneLoad(string sceneName) { SendGADesignKey("unity:sceneLoaded:" + sceneName); }

    public void IAPComplete(string productId, int amount, string type, string recipt, string signature, bool isBundle)
    {
        // A zero or negative amount is only warned about and sends nothing.
        if (amount > 0)
        {
            // The raw amount is divided by 10000 for GameAnalytics and by a further 100 for
            // Adjust. For example, 1000000 becomes 100.0, so GameAnalytics receives (int)100 and
            // Adjust receives a revenue of 1.0. The cast to int drops any fraction.
            double newAmount = (double)amount / 10000;
            if (AllowLogs)
                Debug.Log("Sending Analytics : Transaction - Screen : " + MonoSingleton<SceneManager>.Instance.Hud.GetType().Name + " Amount : " + amount + " : new Amount : " + newAmount + " Recipt : " + recipt + " Signature : " + signature);

            // The current HUD's type name is passed along with the product id, and "bundle" or
            // "cash" is passed as the item category.
            GameAnalyticsSDK.GameAnalytics.NewBusinessEventGooglePlay(type, (int)newAmount, isBundle ? "bundle" : "cash", productId, MonoSingleton<SceneManager>.Instance.Hud.GetType().Name, recipt, signature);
            Debug.Log("IAP Amount - GA : " + newAmount + " - Adjust : " + newAmount / 100);
            SendAdjustRevenueKey(AdjustRealSpent, newAmount / 100, type);
        }
        else
            Debug.LogWarning("Trying to send currency 0");
    }

    public void Register()
    {
        SendAdjustKey(AdjustRegistered);
        SendGADesignKey("account:registered");
    }

    /// <summary>
    /// Sent as a two-tier progression, fightStory then nodeId. The default score of -1 means no
    /// score is attached.
    /// </summary>
    public void StoryProgress(int status, string nodeId, int score = -1) { 
        SendGAProgressEvent(status, score, "fightStory", nodeId);
    }

    /// <summary>
    /// Sends a Quest progress event to Game Analytics. 
    /// </summary>
    /// <param name="text"> QuestId : Step Number : Status (Start/End)</param>
    public void Quest(string text) { SendGADesignKey("quest:" + text); }

    /// <summary>
    /// Sends a Quest progress event to Game Analytics. Should be used to track event reward 
    /// </summary>
    /// <param name="text"> QuestId : Step Number : Status (Start/End)</param>
    public void Quest(string text, int value) { SendGADesignKey("quest:" + text, value); }

    /// <summary>
    /// Sends a training event with no value 
    /// </summary>
    public void Training(string text) { SendGADesignKey("training:" + text); }

    /// <summary>
    /// Sends a training event with a value. 
    /// </summary>
    public void Training(string text, int value) { SendGADesignKey("training:" + text, value); }

    public void OnEquipmentRemapped(string originalId, string newId)
    {
        // Remap notices are sent as error events at Log level, which ConvertToGASeverity maps to
        // Info, while a failed remap is sent at Error level. The user id is embedded in the
        // message text.
        SendGAErrorEvent( string.Format( "{0} has been removed from StockData. Has been remapped to {1}.\nUser Id is ({2})", originalId, newId, GameState.User.Id), LogType.Log);
    }

    public void OnEquipmentRemapFailed(string originalId)
    {
        SendGAErrorEvent(string.Format("{0} has been removed from StockData. No remappable id exists.\nUser Id is ({1})", originalId, GameState.User.Id), LogType.Error);
    }

    public void CardDrawSystem(string message)
    {
        SendGAErrorEvent(message, LogType.Warning);
    }
    public void ServerTimeout(string message)
    {
        SendGAErrorEvent(message, LogType.Exception);
    }

    #region Helper Methods

    private void SendAdjustKey(string key)
    {
        if (AllowLogs)
            Debug.Log("Sending Adjust Analytics : " + key);
        // Each Adjust event here is built from the token constant alone, with no other parameters
        // set.
        Adjust.trackEvent(new AdjustEvent(key));
    }
    private void SendAdjustRevenueKey(string key, double amount, string type)
    {
        if (AllowLogs)
            Debug.Log("Sending Adjust Revenue Analytics : " + key);

        AdjustEvent ae = new AdjustEvent(key);
        // amount is a double so that IAPComplete can pass fractional revenue; integer spends widen
        // to double at the call.
        ae.setRevenue(amount, type);
        Adjust.trackEvent(ae);
    }
    private void SendGAErrorEvent(String message, LogType type)
    {
        // Makes sure the message contains at least one line break by appending one when there is
        // none; messages that already have one, such as the remap texts, are left unchanged.
        if ( !message.Contains("\n") )
            message += "\n";

        if (AllowLogs)
        {
            // Assert, Error and Exception all go to LogError; the GameAnalytics severity is chosen
            // separately below.
            switch (type)
            {
                case LogType.Assert:
                    Debug.LogError(message);
                    break;
                case LogType.Error:
                    Debug.LogError(message);
                    break;
                case LogType.Exception:
                    Debug.LogError(message);
                    break;
                case LogType.Warning:
                    Debug.LogWarning(message);
                    break;
                default:
                    Debug.Log(message);
                    break;
            }
        }
        

        GameAnalyticsSDK.GA_Error.GAErrorSeverity severity = ConvertToGASeverity(type);

        GameAnalyticsSDK.GameAnalytics.NewErrorEvent(severity, message);
    }

    //Helper to convert between the LogType of Unity and Severity of the GameAnalyticsSDK 
    private GameAnalyticsSDK.GA_Error.GAErrorSeverity ConvertToGASeverity(LogType type)
    {
        // Assert maps to Debug, Error to Error, Exception to Critical and Warning to Warning;
        // every other LogType, Log included, maps to Info.
        switch(type)
        {
            case LogType.Assert:
                return GameAnalyticsSDK.GA_Error.GAErrorSeverity.GAErrorSeverityDebug;
            case LogType.Error:
                return GameAnalyticsSDK.GA_Error.GAErrorSeverity.GAErrorSeverityError;
            case LogType.Exception:
                return GameAnalyticsSDK.GA_Error.GAErrorSeverity.GAErrorSeverityCritical;
            case LogType.Warning:
                return GameAnalyticsSDK.GA_Error.GAErrorSeverity.GAErrorSeverityWarning;
            default:
                return GameAnalyticsSDK.GA_Error.GAErrorSeverity.GAErrorSeverityInfo;
        }
    }

    private void SendGAEconomyKey(bool isSink, CurrencyType currencyType, int amount, string from, string id)
    {
        if (AllowLogs)
            Debug.Log("Economy : " + isSink + " - " + currencyType.ToString() + " - " + amount + " - " + from + " - " + id);

        // The flow starts as a sink and becomes a source only when isSink is false.
        GameAnalyticsSDK.GA_Resource.GAResourceFlowType flowType = GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink;
        if (!isSink) flowType = GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource;
        string currency = "none";
        // GameAnalytics receives the names coins for Soft, cash for Hard and energy for Energy;
        // any other CurrencyType is reported as none.
        switch (currencyType)
        {
            case CurrencyType.Soft:
                currency = "coins";
                break;
            case CurrencyType.Hard:
                currency = "cash";
                break;
            case CurrencyType.Energy:
                currency = "energy";
                break;
            default:
                currency = "none";
                break;
        }
        GameAnalyticsSDK.GameAnalytics.NewResourceEvent(flowType, currency, amount, from, id);
    }

    private void SendGADesignKey(string key)
    {
        if (AllowLogs)
            Debug.Log("Key : " + key);
        
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(key);
    }

    private void SendGADesignKey(string key, float value)
    {
        if (AllowLogs)
            Debug.Log("Key : " + key + " value: " + value);

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(key, value);
    }

    //Status is converted to enum before sending, we provide raw int values for ease of use
    private void SendGAProgressEvent(int status, int score = -1, params string[] progress) { 

        // The int is cast directly to the enum, so callers pass the enum's underlying values; the
        // cast does not check that the value is a defined member.
        GameAnalyticsSDK.GA_Progression.GAProgressionStatus gaStatus = (GameAnalyticsSDK.GA_Progression.GAProgressionStatus)status;
        if (AllowLogs)
        {
            Debug.Log("Status: " + gaStatus.ToString() + " Progress count : " + progress.Length + " score: " + score);

            for (int i = 0; i < progress.Length; ++i)
            {
                Debug.Log("Progress " + i + " : " + progress[i]);
            }
        }

        // The number of progress tiers selects the SDK overload; zero tiers or more than three log
        // an error and send nothing.
        switch (progress.Length)
        {
            case 0:
            default:
                Debug.LogError("Not Enough arguments in progress event");
                break;
            case 1:
                if (score == -1) //If score is -1 then we don't send score key
                    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(gaStatus, progress[0]);
                else
                    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(gaStatus, progress[0], score);
                break;
            case 2:
                if (score == -1) //If score is -1 then we don't send score key
                    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(gaStatus, progress[0], progress[1]);
                else
                    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(gaStatus, progress[0], progress[1], score);
                break;
            case 3:
                if (score == -1) //If score is -1 then we don't send score key
                    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(gaStatus, progress[0], progress[1], progress[2]);
                else
                    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(gaStatus, progress[0], progress[1], progress[2], score);
                break;
        }

    }

    #endregion
}
