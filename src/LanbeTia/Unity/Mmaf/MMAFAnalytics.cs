/*
 * Turns game events into calls to three analytics services. GameAnalytics gets design, resource,
 * progression, business and error events; Adjust gets events keyed by the fixed tokens below;
 * OneSignal gets tags set by the static Os methods. The public instance methods build
 * colon-separated keys or resource flows and pass them to a few private senders. Each sender
 * writes a debug log only when the shared static AllowLogs flag is set, and sends in either case.
 * AllowLogs is read from PlayerPrefs when the singleton is constructed and is changed through
 * ToggleLogs, which also saves it. Spending usually reports both a GameAnalytics sink and an
 * Adjust revenue event through SpentCurrency.
 */
namespace LanbeTia.Unity.Mmaf {
	using System.Collections.Generic;
    using com.adjust.sdk;
    using GameAnalyticsSDK;
    using UnityEngine;
    using UnityEngine.UI;

    public class MMAFAnalytics : Singleton<MMAFAnalytics> {
        /// <summary>
        /// Adjust event tokens; each method that reports to Adjust picks one of these and passes it
        /// unchanged to AdjustEvent.
        /// </summary>
        private const string AdjustTrainingStarted = "b80u7u";
        private const string AdjustRegistered = "v9nmap";
        private const string AdjustHardSpent = "e12jdv";
        private const string AdjustSoftSpent = "sb0m71";
        private const string AdjustRealSpent = "3o35xy";
        private const string AdjustTutorial = "8mlwkj";
        private const string AdjustFightStart = "cn2zlc";
        private const string AdjustFightSocial = "dlqzm0";
        private const string AdjustStoreVisit = "sf6thv";
        private const string AdjustShare = "aq9pkm";
        private const string AdjustRate = "58jofb";
        private const string AdjustOfferComplete = "cpjmwh";
        private const string AdjustStarter = "sjs17w";
        private const string AdjustLuchador = "8q334m";
        private const string AdjustPro = "96nmfl";
        private const string AdjustDailyMinigame = "esau5z";
        private const string AdjustDeckCreated = "ghbgzd";
        private const string AdjustDeckAvailable = "dkjret";

	    /// <summary>
	    /// Static, so the singleton and the static OneSignal helpers share it. It only decides
	    /// whether debug logs are printed, never whether events are sent.
	    /// </summary>
	    public static bool AllowLogs { get; private set; }
	    /// <summary>
	    /// Most OneSignal helpers check this flag; being static readonly and set to true, those
	    /// checks always pass.
	    /// </summary>
	    private static readonly bool AllowOneSignal = true;

		/// <summary>
		/// Stores 1 or 0 under the analytic-logs PlayerPrefs key so that Construct restores the
		/// same setting on the next launch.
		/// </summary>
		public static void ToggleLogs(bool state) {
			PlayerPrefs.SetInt("analytic-logs", state ? 1 : 0);
		    AllowLogs = state;
		}
		#region protected methods
		protected override void Construct() {
			base.Construct();
		    // A missing key reads as 0, so logging stays off until ToggleLogs(true) has been
		    // called once.
		    AllowLogs = PlayerPrefs.GetInt("analytic-logs", 0) != 0;
		}
		#endregion

		#region public methods
		public void SceneDuration(string scene, int length) {
			SendGADesignKey("unity:sceneDuration:"+scene, length);
		}

		public void SceneSwitched(string scene, string newScene) {
			SendGADesignKey("unity:sceneExitPoint:"+scene+":"+newScene);
		}

		/// <summary>
		/// Reports each prize as a resource source from rewardMessage; prizes of any type other
		/// than Soft, Hard or Energy are skipped.
		/// </summary>
		public void RewardMessage(RewardServerMessage message) {
			List<Prize> prizes = message.Prizes;
			for(int i = 0; i < prizes.Count; i++ ) {
				if(prizes[i].Type == RewardType.Soft) {
					SendGAEconomyKey(false, CurrencyType.Soft, prizes[i].Amount, "rewardMessage", "coins");
				} else if(prizes[i].Type == RewardType.Hard) {
					SendGAEconomyKey(false, CurrencyType.Hard, prizes[i].Amount, "rewardMessage", "cash");
				} else if(prizes[i].Type == RewardType.Energy) {
					SendGAEconomyKey(false, CurrencyType.Energy, prizes[i].Amount, "rewardMessage", "energy");
				}
			}
		}

		/// <summary>
		/// Records the hard-currency sink and a design event carrying the amount. The tier in its
		/// key is silver for level 0 and gold for any other level.
		/// </summary>
		public void MoveUpgrade(string id, int amount, int level) {
			SendGAEconomyKey(false, CurrencyType.Hard, amount, "cardUpgrade", id);
			string lvlText = level == 0 ? "silver" : "gold";
			SendGADesignKey("deck:move:" + lvlText + ":bought", amount);
		}

		/// <summary>
		/// Maps level 2 to gold, level 3 to mystery and every other value, 0 and 1 included, to
		/// silver.
		/// </summary>
		public void MoveLeveled(string id, int level) {
			string lvlText = "silver";
			if(level == 2) {
				lvlText = "gold";
			} else if(level == 3) {
				lvlText = "mystery";
			}

			SendGADesignKey("deck:move:" + lvlText + ":upgrade:"+id);
		}

		public void DeckMade(string id, string userId, Deck deck) {
			// Samples by the last character of userId read as one hex digit. For example, an id
			// ending in 'a' gives 10, and 10 % 5 is 0, so its moves are sent; the digits 0, 5, a
			// and f pass. An empty id, or a last character that is not a hex digit, makes
			// int.Parse throw before any event is sent.
			int sending = int.Parse(userId[userId.Length-1].ToString(), System.Globalization.NumberStyles.HexNumber);
			sending %= 5; // only record 20% of the deck results
			if(sending == 0) {
				for(int i = 0; i < deck.Skills.Count; i++) {
					SendGADesignKey("deck:move:" + deck.Skills[i].Id);
				}
			}
			// The deck type key is sent for every user, whether sampled or not.
			SendGADesignKey("deck:type:" + id);
		}
		public void DailyMinigame(string text, MinigameType type) {
			// The minigame type's enum name is appended directly after text with no separator.
			SendGADesignKey("daily:" + text + type);
		}
		public void DailyMinigame(string text, MinigameType type, int score) {
			SendGADesignKey("daily:" + text + type, score);
		}

		public void NpcFriend(string text, string id) {
			SendGADesignKey("npc:friendRequest:" + text + ":" + id);
		}

		public void NpcChallenged(string id) {
			SendGADesignKey("npc:challenged:" + id);
		}

		public void Memphis() {
			SendGADesignKey("npc:memphisAccepted");
		}

		/// <summary>
		/// Reports the purchase three ways: a GameAnalytics sink under store, an Adjust revenue
		/// event through SpentCurrency, and a design event valued at the price. That key names
		/// coins, cash or, for any other currency, none.
		/// </summary>
		public void EquipmentPurchase(EquippableVariant item) {
			Cost cost = item.Variation.Cost;
			SendGAEconomyKey (true, cost.Type, cost.Price, "store", item.Id);

			SpentCurrency (cost.Type, cost.Price);

			string typeString = "none";
			switch(cost.Type) {
				case CurrencyType.Soft:
					typeString = "coins";
					break;
				case CurrencyType.Hard:
					typeString = "cash";
					break;
				default:
					typeString = "none";
					break;
			}

			SendGADesignKey("store:purchased:" + typeString + ":" + item.Id, cost.Price);
		}

		/// <summary>
		/// Uses the same key shape as EquipmentPurchase but sends only a design event; nothing is
		/// recorded as spent.
		/// </summary>
		public void EquipmentPreview(EquippableVariant item) {
			Cost cost = item.Variation.Cost;

			string typeString = "none";
			switch(cost.Type) {
				case CurrencyType.Soft:
					typeString = "coins";
					break;
				case CurrencyType.Hard:
					typeString = "cash";
					break;
				default:
					typeString = "none";
					break;
			}

			SendGADesignKey("store:previewed:" + typeString + ":" + item.Id, cost.Price);
		}

		public void DepartmentChange(Department dep) {
			SendGADesignKey("store:department:" + dep.Id);
		}

		/// <summary>
		/// Unlike EquipmentPurchase, no design event is sent for nicknames.
		/// </summary>
		public void NicknamePurchase(NicknameProduct item) {
			SendGAEconomyKey (true, item.Cost.Type, item.Cost.Price, "store", item.Id);

			SpentCurrency (item.Cost.Type, item.Cost.Price);
		}

		/// <summary>
		/// The slot index becomes the resource id; for example, index 2 gives slot2.
		/// </summary>
		public void FighterBought(int cost, int index) {
			SpentCurrency (CurrencyType.Hard, cost);
			SendGAEconomyKey (true, CurrencyType.Hard, cost, "additionalFighters", "slot" + index);
		}

		/// <summary>
		/// Sends the Adjust training token and a training:start key built from the discipline type
		/// and session id. It then records the spend in both services.
		/// </summary>
		public void TrainingStart(TrainingSession session) {
			SendAdjustKey(AdjustTrainingStarted);
			Training("start:" + session.Discipline.Type + ":" + session.Id);

			SpentCurrency (session.Cost.Type, session.Cost.Price);
			SendGAEconomyKey (true, session.Cost.Type, session.Cost.Price, "startTraining", session.Id);
		}

		/// <summary>
		/// Fights flagged pvp use a separate Adjust token; the design key is the same either way.
		/// </summary>
		public void FightStart(string area, bool pvp = false) {
			SendAdjustKey(  pvp ? AdjustFightSocial : AdjustFightStart);
			SendGADesignKey("fight:start:" + area);
		}

        public void FightSkipped(string area) {
            SendGADesignKey("fight:skipped:" + area);
        }

        /// <summary>
        /// Earnings are recorded as a soft-currency source whose id is the string form of the match
        /// location.
        /// </summary>
        public void FightEnd(Match match, int earnings) {
			SendGADesignKey("fight:complete:" + match.Location);
			SendGAEconomyKey (false, CurrencyType.Soft, earnings, "fightReward", match.Location.ToString());
		}

		public void LobbyCancelled() {
			SendGADesignKey("fight:rankedCanceled");
		}

		public void StoreVisit() {
			SendGADesignKey("store:start");
			SendAdjustKey(AdjustStoreVisit);
		}

		public void RateApp() {
			SendAdjustKey(AdjustRate);
		}

		public void SocialShare() {
			SendAdjustKey(AdjustShare);
		}

		public void TutorialComplete() {
			SendAdjustKey(AdjustTutorial);
		}

		public void Tutorial(string state, bool complete = false) {
			// The double negative reduces to IsComplete() == complete, so the event is sent only
			// when the tutorial state matches the caller's expectation. It also needs
			// GameState.User.Analytics.IsAllowed to accept the key, which Add then records before
			// sending.
			if(!(PrefabSingleton<TutorialManager>.Instance.IsComplete() != complete)) {
                string key = "tutorialv5:" + state;
			    if (GameState.User.Analytics.IsAllowed(key))
			    {
			        GameState.User.Analytics.Add(key);
			        SendGADesignKey(key);
			    }
			}
		}

		public void FighterCreation(string state) {
			SendGADesignKey("fighterCreation:" + state);
		}

		/// <summary>
		/// Hard currency uses the hard-spent token, and every other type, Energy included, uses the
		/// soft-spent one. The amount is sent as revenue, with the enum name as the currency
		/// string.
		/// </summary>
		public void SpentCurrency(CurrencyType type, int amount) {
			string key = type == CurrencyType.Hard ? AdjustHardSpent : AdjustSoftSpent;

			SendAdjustRevenueKey(key, amount, type.ToString());
		}
		
		/// <summary>
		/// Records both sides of the exchange: hard currency out as a sink and energy in as a
		/// source.
		/// </summary>
		public void PurchaseEnergy(int cost, int energyGained) {
			SendGAEconomyKey (true, CurrencyType.Hard, cost, "energyPurchase", "energy");
			SendGAEconomyKey (false, CurrencyType.Energy, energyGained, "purchaseScreen", "energy");
		}

		//to be used if there is no other reference to a particular purchase method
		public void PurchaseCurrency(string id, CurrencyType type, int amount) {
			SendGAEconomyKey (false, type, amount, "purchaseScreen", id);
		}
		
		public void PurchaseHardCurrency(string id, int cost) {
			SendGAEconomyKey (true, CurrencyType.Hard, cost, "purchaseScreen", id);
			SpentCurrency (CurrencyType.Hard, cost);
		}

		public void OfferwallCompelted(int amount) {
			SendGAEconomyKey (false, CurrencyType.Hard, amount, "purchaseScreenOfferWall", "cash");
		}
		
		public void FreeCoinsVideo(int amount) {
			SendGAEconomyKey (false, CurrencyType.Soft, amount, "purchaseScreenVideo", "coins");
		}

		public void EnergyVideo(bool fromPopout, int amount) {
			// fromPopout only changes the source label, popupVideo or purchaseScreenVideo.
			string downloadString = fromPopout ? "popupVideo" : "purchaseScreenVideo";
			SendGAEconomyKey (false, CurrencyType.Energy, amount, downloadString, "energy");
		}
		
		public void DoubledCoinsVideo(int amount) {
			SendGAEconomyKey (false, CurrencyType.Soft, amount, "fightRewardVideo", "coins");
		}

		public void LevelUpEnergy(int amount) {
			SendGAEconomyKey (false, CurrencyType.Energy, amount, "levelUp", "energy");
		}

		public void EnergyTimer(int amount) {
			SendGAEconomyKey (false, CurrencyType.Energy, amount, "timer", "energy");
		}

		/// <summary>
		/// The cash variant carries value on its design event; the Adjust share token is sent in
		/// both cases.
		/// </summary>
		public void ShareButton(bool withCash, int value) {
		    if (withCash)
		    {
		        Button("sharing:cashAwarded", value);
		    }
		    else
		    {
		        Button("sharing:noCash");
		    }
		    SendAdjustKey(AdjustShare);
		}
		
		public void Button(string text) {
			SendGADesignKey("button:" + text);
		}

		public void Button(string text, int value) {
			SendGADesignKey("button:" + text, value);
		}

		public void SceneLoad(string sceneName) {
			SendGADesignKey("unity:sceneLoaded:" + sceneName);
		}

		public void IapComplete(InAppPurchase purchase) {
		    InAppProduct prod = purchase.Product.Iap;
		    // Only products with a positive MicroPrice are reported; otherwise a warning is logged
		    // and nothing is sent.
		    if (prod.MicroPrice > 0)
		    {
                bool isBundle = purchase.Product.IsBundle;
                // The location label is the runtime type name of the current HUD, so it varies
                // with whichever HUD is showing.
                string location = MonoSingleton<SceneController>.Instance.Hud.GetType().Name;
		        string flowType = isBundle ? "bundle" : "cash";

                // MicroPrice is kept at full range until it has been scaled down.
                double microPrice = (double)prod.MicroPrice;
                // Scales micro units down to hundredths with integer truncation: a MicroPrice of
                // 4,990,000 gives 499, and so does 4,995,000.
                int gaPrice = (int)(microPrice / 10000d);
                // The receipt and signature are sent with the business event, alongside the
                // currency code and product id.
                GameAnalytics.NewBusinessEventGooglePlay(prod.CurrencyCode, gaPrice, flowType, prod.ProductId, location, purchase.Receipt, purchase.Signature);
                
                // Turns the truncated hundredths back into whole units, e.g. 499 becomes 4.99, so
                // Adjust gets the same rounded price as GameAnalytics.
                double adjustAmount = gaPrice / 100d;
                SendAdjustRevenueKey(AdjustRealSpent, adjustAmount, prod.CurrencyCode, purchase.Receipt, purchase.Signature);

                if (AllowLogs) Debug.Log(string.Format("Sending Analytics : Transaction - Screen: {0}, MicroPrice: {1}, GA_Price: {2}, AdjustPrice: {3}, Recipt {4}, Signature: {5}", 
                    location, prod.MicroPrice, gaPrice, adjustAmount, purchase.Receipt,  purchase.Signature));
            }
            else
            {
                Debug.LogWarning("Trying to send currency 0\n");
            }
		}

		public void IapOpened() {
			SendGADesignKey("iap:start");
		}
		
		public void IapClosed(bool bought) {
			SendGADesignKey(bought ? "iap:completed" : "iap:skipped");
		}

		public void Register() {
			SendAdjustKey(AdjustRegistered);
			SendGADesignKey("account:registered");
		}

		public void OfferPack(string state, CurrencyProduct product) {
			// A design event is sent for every state. Only the complete state for the three listed
			// product ids also sets the matching OneSignal tag and Adjust token.
			SendGADesignKey("offerDialog:" +  state + ":" + product.Id);
			if(state == "complete") {
				if(product.Id == "cur19") {
					OsStarter();
					SendAdjustKey(AdjustStarter);
				} else if(product.Id == "cur21") {
					OsLuchador();
					SendAdjustKey(AdjustLuchador);
				} else if(product.Id == "cur222") {
					OsPro();
					SendAdjustKey(AdjustPro);
				}
			}
		}

		public void SocialDialog(string state) {
			SendGADesignKey("socialDialog:" + state);
		}

		public void CombatAd(string state) {
			SendGADesignKey("advertising:interstitial:open:" + state);
		}

		public void StoryProgress(int status, string nodeId, int score=-1) {
			// Sends a two-level progression, fightStory then nodeId; the default score of -1 means
			// no score is attached.
			SendGAProgressEvent(status, score, "fightStory", nodeId);
		}

		public void Quest(string text) {
			SendGADesignKey("questv2:" + text);
		}

		public void Quest(string text, int value) {
			SendGADesignKey("questv2:" + text, value);
		}

		public void Training(string text) {
			SendGADesignKey("training:" + text);
		}

		public void Training(string text, int value) {
			SendGADesignKey("training:" + text, value);
		}

		public void OnEquipmentRemapped(string originalId, string newId, string userId) {
			string message = string.Format(
				"{0} has been removed from StockData. Has been remapped to {1}.\nUser Id is ({2})",
				originalId,
				newId,
				userId
			);
			
			// A successful remap is reported at Log level, which ConvertToGASeverity turns into
			// Info; a failed remap is reported at Error.
			SendGAErrorEvent(message, LogType.Log);
		}
		public void OnEquipmentRemapFailed(string originalId, string userId) {
			string message = string.Format(
				"{0} has been removed from StockData. No remappable id exists.\nUser Id is ({1})",
				originalId,
				userId
			);
			
			SendGAErrorEvent(message, LogType.Error);
		}
		public void CardDrawSystem(string message) {
			SendGAErrorEvent(message, LogType.Warning);
		}
		public void ServerTimeout(string message) {
			// Exception maps to Critical severity in GameAnalytics.
			SendGAErrorEvent(message, LogType.Exception);
		}
		public void Offers(string append, float value) {
			SendGADesignKey("offerwall:" + append, value);
		}
		public void Incent(string append, float value) {
			SendGADesignKey("incentvideo:" + append, value);
		}
		public void Notification(string value) {
			SendGADesignKey("notification:" + value);
		}
		public void Vip(int index) {
			SendGADesignKey("vip:" + index);
		}
		public void Sponsor(string text) {
			SendGADesignKey("sponsor:start:" + text);
		}
		public void FirstSession() {
		    // Sends at most once behind two gates. The user's analytics record must allow
		    // firstSession, and the device-level First PlayerPrefs value must still be 0. Both are
		    // marked around the send: Add before it and SetInt after it.
		    if (GameState.User.Analytics.IsAllowed("firstSession"))
		    {
		        int hasBeenSent = PlayerPrefs.GetInt("First");
		        if (hasBeenSent == 0)
		        {
		            GameState.User.Analytics.Add("firstSession");
                    SendGADesignKey("firstSession");
                    PlayerPrefs.SetInt("First", 1);
                }
		    }
		}
		public void AdjustVideoComplete() {
			SendAdjustKey(AdjustOfferComplete);
		}

		public void DailyMinigame(bool isFirst) {
			// Only the first play sends the Adjust token; later calls do nothing.
			if(isFirst) {
				SendAdjustKey(AdjustDailyMinigame);
			}
		}

		public void DeckAvailable() {
			SendAdjustKey(AdjustDeckAvailable);
		}

		public void DeckCreated() {
			SendAdjustKey(AdjustDeckCreated);
			// Also refreshes the accessedDeck OneSignal tag for the current user.
			OSCreatedDeck(GameState.User);
		}

		public void Tournament(string text, string name, int season) {
			SendGADesignKey("tournament:" + text + ":" + name + ":" + season);
		}
		#endregion

		#region private methods
		
		private void SendAdjustKey(string key) {
			if(AllowLogs) Debug.Log("Sending Adjust Analytics : " + key);

			AdjustEvent adjustEvent = new AdjustEvent(key);
			Adjust.trackEvent(adjustEvent);
		}

		private void SendAdjustRevenueKey(string key, double amount, string type, string receipt=null, string signature=null) {
			if(AllowLogs) Debug.Log("Sending Adjust Revenue Analytics : " + key);
			
			AdjustEvent adjustEvent = new AdjustEvent(key);
			// The amount is attached as revenue, with type as the currency string.
			adjustEvent.setRevenue(amount, type);
			
			Adjust.trackEvent(adjustEvent);
		}

		private void SendGAErrorEvent(string message, LogType type) {
		    // A newline is appended when the message has none, so every error event text contains
		    // at least one line break.
		    if (!message.Contains("\n"))
		    {
		        message += "\n";
		    }

            // Error, Exception and Assert log as console errors, Warning as a warning and anything
            // else as a plain log. This affects only the console; the GameAnalytics severity comes
            // from ConvertToGASeverity.
            if(AllowLogs) {
				switch(type) {
				case LogType.Error:
					Debug.LogError(message);
					break;
				case LogType.Exception:
					Debug.LogError(message);
					break;
				case LogType.Assert:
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
			
			GAErrorSeverity severity = ConvertToGASeverity(type);
			GameAnalytics.NewErrorEvent(severity, message);
		}

		/// <summary>
		/// Maps Assert to Debug, Error to Error, Exception to Critical, Warning to Warning, and any
		/// other LogType, such as Log, to Info.
		/// </summary>
		private GAErrorSeverity ConvertToGASeverity(LogType type) {
			switch(type) {
			case LogType.Assert:
				return GAErrorSeverity.Debug;
			case LogType.Error:
				return GAErrorSeverity.Error;
			case LogType.Exception:
				return GAErrorSeverity.Critical;
			case LogType.Warning:
				return GAErrorSeverity.Warning;
			default:
				return GAErrorSeverity.Info;
			}
		}

		/// <summary>
		/// isSink selects Sink for spending and Source for gains. A null or empty id logs an error
		/// but the event is still sent. The currency is named coins, cash or energy, or none for
		/// any other type.
		/// </summary>
		private void SendGAEconomyKey(bool isSink, CurrencyType currencyType, int amount, string from, string id) {
            if (string.IsNullOrEmpty(id))
            {
                Debug.LogError("ECONOMY KEY NEEDS AN ID!!!!!!!!!!!!!!!!!!!!!!!!!");
            }

            if(AllowLogs) Debug.Log("Economy : " + isSink + " - " + currencyType.ToString() + " - " + amount + " - " + from + " - " + id);
			GAResourceFlowType flowType = isSink ? GAResourceFlowType.Sink : GAResourceFlowType.Source;

			string typeString = "none";
			switch(currencyType) {
				case CurrencyType.Soft:
					typeString = "coins";
					break;
				case CurrencyType.Hard:
					typeString = "cash";
					break;
				case CurrencyType.Energy:
					typeString = "energy";
					break;
				default:
					typeString = "none";
					break;
			}

			GameAnalytics.NewResourceEvent(flowType, typeString, amount, from, id);
		}

		private void SendGADesignKey(string key) {
			if(AllowLogs) Debug.Log("Key : " + key);

			GameAnalytics.NewDesignEvent (key);
		}

		private void SendGADesignKey(string key, float value) {
			if(AllowLogs) Debug.Log("Key : " + key + " value: " + value);

			GameAnalytics.NewDesignEvent (key, value);
		}

		/// <summary>
		/// status is cast directly to GAProgressionStatus, so callers pass its numeric values.
		/// progress must have one to three entries; any other count, zero included, logs an error
		/// and sends nothing. A score of -1 selects the overload without a score.
		/// </summary>
		private void SendGAProgressEvent(int status, int score=-1, params string[] progress) {
			if(AllowLogs) {
				Debug.Log("Status: " + status + " Progress count : " + progress.Length + " score: " + score);
				for(int i = 0; i < progress.Length; i++) {
					Debug.Log("Progress " + i + " : " + progress[i]);
				}
			}
			
			GAProgressionStatus progressStatus = (GAProgressionStatus)status;

			switch(progress.Length) {
			default:
				Debug.LogError( "Not Enough arguments in progress event");
				break;
			case 1:
				if(score == -1) {
					GameAnalytics.NewProgressionEvent (progressStatus, progress [0]);
				} else {
					GameAnalytics.NewProgressionEvent (progressStatus, progress [0], score);
				}
				break;
			case 2:
				if(score == -1) {
					GameAnalytics.NewProgressionEvent (progressStatus, progress [0], progress [1]);
				} else {
					GameAnalytics.NewProgressionEvent (progressStatus, progress [0], progress [1], score);
				}
				break;
			case 3:
				if(score == -1) {
				GameAnalytics.NewProgressionEvent (progressStatus, progress [0], progress [1], progress [2]);
				} else {
					GameAnalytics.NewProgressionEvent (progressStatus, progress [0], progress [1], progress [2], score);
				}
				break;
			}
		}
		
		#endregion

		#region OneSignal
	    #region debug
	    public static void OsDebug() {
	        SendOneSignal("debug", true.ToString());
	    }
	    #endregion debug
		#region session
		/// <summary>
		/// Resends the tag set at boot: the version tag always, and the rest only when a user is
		/// given.
		/// </summary>
		public static void OsBoot(UserProfile user) {
			OsVersion();

			if(user != null)
			{
				OsCareer(user);
				OsRegister(user.Network.State == AccountState.Active);
				OsTeam(user.ActiveFighter);
				OsBlocked(false);
				OsWon(user);
				OSCreatedDeck(user);
				OSMoveCount(user);
				OSRated(user.FirstTime.Has(FirstTime.ReviewAsked));
				OSVip(user.Quests.GetActiveVipQuestIndex());
			}
		}
		#endregion session
		#region version
		public static void OsVersion() {
			SendOneSignal ("version", global::Game.Version.GetVersionCodeValue());
		}
		#endregion version
		#region Video
		public static void OsVidWatched() {
			if (AllowOneSignal) {
				SendOneSignal ("adViewed", "true");
			}
		}
		#endregion Video
		#region career
		/// <summary>
		/// careerLevel stays -1 while the tutorial is incomplete. Otherwise it is the highest fight
		/// node Number across the user's fighters, with a fighter on a non-fight node counting as
		/// 0; for example, fighters on fights 4 and 7 give 7. The tutorial tag is sent alongside
		/// it.
		/// </summary>
		public static void OsCareer(UserProfile user) {
			if(AllowOneSignal && user != null) {
				int maxIndex = -1;
				if(PrefabSingleton<TutorialManager>.Instance.IsComplete(user)) {
					for(int i = 0; i < user.Fighters.Count; i++) {
						int value = 0;
						MapNode node = Data.Instance.Story.GetNode(user.Fighters[i].Story.Current);
						FightNode test = node as FightNode;
						if(test != null) {
							value = test.Number;
						}
						
						if(value >= maxIndex) {
							maxIndex = value;
						}
					}

					OsTutorial(true);
				} else {
					OsTutorial(false);
				}
				
				SendOneSignal ("careerLevel", maxIndex.ToString());
			}
		}

		public static void OsTutorial(bool state) {
			if(AllowOneSignal) {
				SendOneSignal ("tutorial", state.ToString());
			}
		}
		#endregion career
		#region pvp
		public static void OsPvP() {
			if(AllowOneSignal) {
				SendOneSignal ("hasPvP", "true");
			}
		}
		#endregion pvp
		#region register
		public static void OsRegister(bool state) {
			if(AllowOneSignal) {
				SendOneSignal ("hasRegistered", state.ToString());
			}
		}
		#endregion register
		#region buildTeam
		public static void OsTeam(FighterProfile fighter) {
			// Sends nothing when any link on the way to the current team is null.
			if(AllowOneSignal && fighter != null && fighter.Team != null && fighter.Team.CurrentTeam != null) {
				SendOneSignal ("team", fighter.Team.CurrentTeam.Id);
			}
		}
		#endregion buildTeam
		#region blocked
		public static void OsBlocked(bool state) {
			if(AllowOneSignal) {
				SendOneSignal ("blocked", state.ToString());
			}
		}
		#endregion blocked
		#region Wins
		public static void OsWon(UserProfile user) {
			if(AllowOneSignal) {
				int wins = 0;
				int losses = 0;

				// wins counts wins, while losses accumulates wins plus losses, i.e. games played,
				// so the result is a win percentage. For example, 6 wins and 4 losses give 6 / 10
				// * 100 = 60. With no games played nothing is sent.
				for(int i = 0; i < user.Fighters.Count; i++) {
					FighterState state = user.Fighters[i].State;
					wins += state.Wins;
					losses += state.Wins + state.Losses;
				}

				if(losses > 0) {
					double result = ((double)wins / (double)(losses)) * 100;
					SendOneSignal ("winPercent", result.ToString());
				}
			}
		}
		#endregion Wins
		#region starter
		public static void OsStarter() {
			if(AllowOneSignal) {
				SendOneSignal ("starterBundle", "True");
			}
		}
		#endregion starter
		#region luchador
		public static void OsLuchador() {
			if(AllowOneSignal) {
				SendOneSignal ("luchidorBundle", "True");
			}
		}
		#endregion luchador
		#region pro
		public static void OsPro() {
			if(AllowOneSignal) {
				SendOneSignal ("proBundle", "True");
			}
		}
		#endregion pro
		#region deck
		public static void OSCreatedDeck(UserProfile user) {
			if(AllowOneSignal) {
				SendOneSignal ("accessedDeck", user.Tutorial.IsDeckComplete.ToString());
			}
		}
		#endregion deck
		#region moves
		public static void OSMoveCount(UserProfile profile) {
			// Sent only after the deck tutorial is complete and an active fighter exists; the
			// value is that fighter's count of skill states.
			if(AllowOneSignal && profile.Tutorial.IsDeckComplete && profile.ActiveFighter != null) {
				SendOneSignal ("movesCollected", profile.ActiveFighter.Skills.States.Count.ToString());
			}
		}
		#endregion moves
		#region reviewed
		public static void OSRated(bool state) {
			if(AllowOneSignal) {
				SendOneSignal ("reviewed", state.ToString());
			}
		}
		#endregion reviewed
		#region vip
		public static void OSVip(int index) {
			if(AllowOneSignal) {
				SendOneSignal ("vipStep", index.ToString());
			}
		}
		#endregion vip

		public static void OsLike() {
			if(AllowOneSignal) {
				SendOneSignal ("hasLiked", "True");
			}
		}

		public static void OsFollow() {
			if(AllowOneSignal) {
				SendOneSignal ("hasFollowed", "True");
			}
		}

		/// <summary>
		/// Every OneSignal helper ends here, setting key to value as a tag.
		/// </summary>
		private static void SendOneSignal(string key, string value) {
			OneSignal.SendTag(key, value);
		}
		#endregion
	}
}
