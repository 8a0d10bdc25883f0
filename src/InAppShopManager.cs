/*
 * Runs the shop's purchase flow. Awake hooks the Unibiller store events; each buy button builds a
 * transaction id and a payment link, opens the link outside the app, and then polls the license
 * server for that transaction. Focus changes drive the polling: losing focus during a started
 * payment schedules CheckPayment, and regaining it schedules EndCheckPayment, which stops further
 * re-polls. A successful check or voucher refreshes user data through AppConfig, whose callback
 * marks the shared purchaseItem delivered, sends the analytics event once and clears the item.
 * Vouchers, price labels and reef-license callbacks all report through the same popup helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;
using System.Threading;
using Unibill.Impl;
using UnityEngine;
using ProductDefinition = Unibill.ProductDefinition;

public class InAppShopManager : MonoBehaviour
{
	public enum PurchaseState
	{
		PurchaseInitiated,
		PurchaseDone,
		PurchaseCancelled,
		PurchaseFailed,
		ItemDelivered,
		ItemNotDelivered
	}

	public enum VerificationType
	{
		onPurchase,
		onRestore
	}

	/// <summary>
	/// Slot of the single-reef product in Unibiller.AllPurchasableItems. buyProduct,
	/// BoughtProductIsOneReef and SendPurchaseEvent compare against this slot.
	/// </summary>
	const int ONE_REEF_INDEX = 0x00;
	/// <summary>
	/// Slot of the all-reefs bundle; a purchase count above zero for it blocks onBuyAllRedSea and
	/// dims the bundle in AllPackGrayOut.
	/// </summary>
	const int ALL_REEFS_INDEX = 0x05;

	public VerificationType verificationType = VerificationType.onPurchase;

	public GameObject goPopUpHint;
	public UILabel popUpHintText;
	public UILabel fullPackageLabel;

	private PurchasableItem[] items;
	private AppConfig appConfig;
	public UILabel buttonLabel7;
	public UILabel buttonLabel15;
	public UILabel buttonLabel35;
	public UILabel buttonLabelRedSea;
	private RegionMapController regionMapController;
	public List<UILabel> priceLabels;
	public List<UILabel> oldPriceLabels;

	public UITexture singleSpotTex;

	//The name of reef is displayed 2 times.
	public UILabel reefLabel;
	public UILabel reefLabelBlue;

	public GameObject goBackButton;
	public GameObject goRestoreButton;
	public GameObject LimitedTimeBatch;

	/// <summary>
	/// Start replaces this with AppConfig's HTTP or HTTPS license-server base plus a slash. The
	/// verification requests append verificationFileName to it.
	/// </summary>
	private string serverUrl = "http://license.shop-server.example/";
	public string verificationFileName = "verify";
	public static string transactionStatusURL = "/mpay24/transactionStatus";
	/// <summary>
	/// GetPaymentRedirectLink appends this path to the license-server base, without the slash that
	/// Start adds to serverUrl.
	/// </summary>
	public static string startTransactionURL = "/mpay24/startTransaction";

	/// <summary>
	/// Replaced by every buyProduct call. DelayedCheckPaymentPoll compares against it, so a retry
	/// chain for an older transaction ends once a new purchase starts.
	/// </summary>
	private string currentTransactionId = String.Empty;

	// TCP-Listener for mobile payment
	private TcpListener tcp_listener;
	/// <summary>
	/// Set by RestoreSuccess and reset after the next successful user-data refresh.
	/// </summary>
	private bool restorationSuccess = false;
	private Thread listen_thread;
	private Thread clientThread;
	private TcpClient tcp_client;
	private bool isListening;
	public UIInput voucherInput;

	private bool purchaseRequestWasSent = false;
	private bool voucherWasSent = false;
	/// <summary>
	/// True from buyProduct until the status check succeeds or reports "Canceled". Only while it is
	/// true do focus changes schedule status checks.
	/// </summary>
	private bool startedPaymentTransaction_Standalone = false;
	/// <summary>
	/// Last seen focus state. Repeated events with the same status fall through without scheduling
	/// anything.
	/// </summary>
	private bool focus = true;
	/// <summary>
	/// Cleared by EndCheckPayment and set again by CheckPayment. DelayedCheckPaymentPoll issues a
	/// retry only while it is true.
	/// </summary>
	private bool continuePolling = true;

	private static InAppShopManager instance;

	/// <summary>
	/// Returns the instance set in Awake, or else the first one found in the scene. It logs an
	/// error and returns null when the scene has none.
	/// </summary>
	public static InAppShopManager GetInstance()
	{
		if (!instance)
		{
			instance = (InAppShopManager) GameObject.FindObjectOfType(typeof(InAppShopManager));
			if (!instance)
				Debug.LogError("InAppShopManager Prefab not found in scene");
		}
		return instance;
	}

	//called when the script is initialized
	void Awake()
	{
		// The first instance to wake keeps the static slot; later instances do not replace it.
		if (!instance)
			instance = this;
		header = GameObject.FindObjectOfType<Header>();
		backbutton = GameObject.FindObjectOfType<BackButton>();
		profileInfoScreen = GameObject.FindObjectOfType<ProfileInfoScreen>();
		loginScreen = GameObject.FindObjectOfType<LoginScreen>();
		// A missing VoucherPanel sibling makes Find return null, and the .gameObject access then
		// throws a NullReferenceException.
		voucherPanel = transform.parent.Find("VoucherPanel").gameObject;

		// Without the inventory resource the object is disabled before any Unibiller subscription
		// is made. Removing those handlers in OnDestroy is then a no-op.
		if (Resources.Load("unibillInventory.json") == null)
		{
			if (Debug.isDebugBuild)
				Debug.LogError("You must define your purchasable inventory within the inventory editor!");
			this.gameObject.SetActive(false);
			return;
		}

		Unibiller.onBillerReady += onBillerReady;
		Unibiller.onPurchaseCancelled += onCancelled;
		Unibiller.onPurchaseFailed += onFailed;
		Unibiller.onPurchaseCompleteEvent += onPurchased;
		Unibiller.onPurchaseRefunded += OnRefund;
		Unibiller.onTransactionsRestored += RestoreSuccess;

		// Stored transactions are cleared before Initialise, so the new session starts from an
		// empty transaction list.
		Unibiller.clearTransactions();
		Unibiller.Initialise(null);
	}

	private void RestoreSuccess(bool success)
	{
		restorationSuccess = success;
		if (Debug.isDebugBuild)
			Debug.Log("restoration success: " + success);
		// The failure text is shown verbatim (idIsText), while success passes a localization key.
		if (!success)
			ShowPopup("Communication with store failed", true);
		else
			ShowPopup("restorationSuccess");
	}

	public void RestoreTransactions()
	{
		if (Debug.isDebugBuild)
			Debug.Log("RestoreTransactions");
		// Restore is requested only for a logged-in USER; for any other role the call does
		// nothing.
		if (appConfig.userRole == AppConfig.LoginStatus.USER)
		{
			Unibiller.restoreTransactions();
		}
	}

	private void OnRefund(PurchasableItem obj)
	{
		if (Debug.isDebugBuild)
			Debug.Log("Refund " + obj.Id + ", receipt: " + obj.receipt);
	}

	private void GetFocusBack()
	{
	}

	/// <summary>
	/// Opening the payment link moves focus away: with a started transaction, CheckPayment fires
	/// after 8 s. Returning schedules EndCheckPayment after 5 s, unless a later CheckPayment
	/// cancels it first.
	/// </summary>
	private void OnApplicationFocus(bool focusStatus)
	{
		if (focusStatus)
		{
			if (!focus)
			{
				focus = true;
				Debug.Log("OnApplicationFocus");
				if (startedPaymentTransaction_Standalone)
				{
					Invoke("EndCheckPayment", 5f);
				}
			}
		}
		else if (focus)
		{
			focus = false;
			if (startedPaymentTransaction_Standalone)
			{
				Invoke("CheckPayment", 8f);
			}
		}
	}

	void EndCheckPayment()
	{
		continuePolling = false;
	}

	/// <summary>
	/// Cancelling the pending EndCheckPayment and re-enabling polling lets this check start a fresh
	/// retry chain.
	/// </summary>
	void CheckPayment()
	{
		CancelInvoke("EndCheckPayment");
		continuePolling = true;
		appConfig.HttpCheckPayment(currentTransactionId, PollTransactionStatusSuccess, PollTransactionStatusError);
	}

	void Start()
	{
		if (Debug.isDebugBuild)
			Debug.Log("InAppShopManager Start");
		if (GameObject.Find("App Config") != null)
		{
			// The listener registrations and label setup below dereference appConfig, so the scene
			// needs an "App Config" object carrying AppConfig.
			appConfig = GameObject.Find("App Config").GetComponent<AppConfig>();
			if (appConfig != null)
			{
				if (appConfig.useHTTPS)
				{
					serverUrl = appConfig.urlLicenseServerHttps + "/";
				}
				else
				{
					serverUrl = appConfig.urlLicenseServerHttp + "/";
				}
			}
		}
		if (GameObject.Find("Region Map Controller") != null)
		{
			regionMapController = GameObject.Find("Region Map Controller").GetComponent<RegionMapController>();
		}
		else if (Debug.isDebugBuild)
		{
			Debug.Log("region map controller not found in in appshopmanager");
		}

		goBackButton.SetActive(true);
		goRestoreButton.SetActive(false);
		// The complete-bundle label gets a fixed localization key and is re-rendered at once.
		fullPackageLabel.GetComponent<ReefLocalize>().localizationKey = "completeBundleTextIOS";
		fullPackageLabel.GetComponent<ReefLocalize>().SetText();
		appConfig.AddReefLicenseSuccessListener(OnReefLicenseSuccess);
		appConfig.AddReefLicenseErrorListener(OnReefLicenseError);
		LoginScreen.AddOnLoginListener(OnLogin);
		if(LimitedTimeBatch)
		{
			LimitedTimeBatch.SetActive(false);
		}
	}

	public void OnLogin()
	{
		if (appConfig.userRole == AppConfig.LoginStatus.USER)
		{
			try
			{
				appConfig.HttpGetPricesRequest(OnGetPrices,OnGetPricesError);
			}

			catch (Exception e)
			{
				Debug.Log("Exception SetDialogLabels in pc : " + e);
			}
		}
	}

	/// <summary>
	/// InitiatedItem is copied to PurchasedItem before the analytics call. The later user-data
	/// callback sends the same event, but eventSent makes the second call return early.
	/// </summary>
	private void PollTransactionStatusSuccess(string transId)
	{
		appConfig.HttpUserRequest(appConfig.userId, OnUpdateUserDataSuccess, OnUpdateUserDataError);
		startedPaymentTransaction_Standalone = false;
		if (Debug.isDebugBuild)
			Debug.Log("Purchase complete");
		ShowPopup("dialogPCPaymentSuccessful");
		purchaseItem.SetPurchasedItem(purchaseItem.InitiatedItem);
        SendPurchaseEvent(purchaseItem, purchaseItem.PurchasedItem);
		GetFocusBack();
	}

	public void PollTransactionStatusError(string transId, string error)
	{
		if (Debug.isDebugBuild)
			Debug.LogWarning("Transaction not yet finished: " + error + ", tid: " + transId);
		// Only the exact error "Canceled" ends the transaction. Any other error is treated as
		// still pending and re-polled.
		if (error == "Canceled")
		{
			ShowPopup("dialogPaymentPCCanceled");
			startedPaymentTransaction_Standalone = false;
			GetFocusBack();
		}
		else
		{
			StartCoroutine(DelayedCheckPaymentPoll(transId));
		}
	}

	/// <summary>
	/// After 2.5 s it checks again, but only if no newer transaction replaced transId and
	/// EndCheckPayment has not stopped polling.
	/// </summary>
	IEnumerator DelayedCheckPaymentPoll(string transId)
	{
		yield return new WaitForSeconds(2.5f);
		InAppGUIHelper.WaitSeconds(2.5f);
		if (currentTransactionId == transId && continuePolling)
		{
			appConfig.HttpCheckPayment(transId, PollTransactionStatusSuccess, PollTransactionStatusError);
		}
	}

	void OnDestroy()
	{
		Unibiller.onBillerReady -= onBillerReady;
		Unibiller.onPurchaseCancelled -= onCancelled;
		Unibiller.onPurchaseFailed -= onFailed;
		Unibiller.onPurchaseCompleteEvent -= onPurchased;
		Unibiller.onPurchaseRefunded -= OnRefund;
		Unibiller.onTransactionsRestored -= RestoreSuccess;

		// Drops any pending CheckPayment or EndCheckPayment Invoke, so neither runs on a destroyed
		// object.
		CancelInvoke();

		appConfig.RemoveReefLicenseSuccessListener(OnReefLicenseSuccess);
		appConfig.RemoveReefLicenseErrorListener(OnReefLicenseError);
		LoginScreen.RemoveOnLoginListener(OnLogin);
	}

	void OnReefLicenseSuccess(string userId, string[] reefIds)
	{
		if (regionMapController != null)
		{
			regionMapController.RefreshBottomBar();
		}
		if (Debug.isDebugBuild)
			Debug.Log("Reef License Red Sea Bundle Success");
	}

	void OnReefLicenseError(int errorCode, string error)
	{
		ShowPopup("dialogReefLicenseDownloadError");
		Debug.LogError("Reef License Red Sea Bundle Fail (" + errorCode + "): " + error);
	}

	public void OnVoucher()
	{
		// A userRole of 0 is handled like a guest and redirected to registration; offline users
		// get no response.
		if (appConfig.userRole == 0 || appConfig.userRole == AppConfig.LoginStatus.GUEST)
		{
			redirectToRegisterScreen();
			return;
		}
		if (appConfig.userRole == AppConfig.LoginStatus.USER_OFFLINE)
		{
			return;
		}
		string voucher = voucherInput.value;
		onVoucher(voucher);
	}

	public VoucherItem voucherItem;

	public void onVoucher(string voucher)
	{
		if (!voucherWasSent)
		{
			// Kept so OnUpdateUserDataSuccess can report the redeemed code after the credit
			// refresh.
			voucherItem = new VoucherItem(voucher);
			appConfig.HttpsVoucherRequest(appConfig.user.id, voucher, OnVoucherSuccess, OnVoucherError);
		}
	}

	public void OnVoucherSuccess()
	{
		voucherWasSent = false;
		appConfig.HttpUserRequest(appConfig.userId, OnUpdateUserDataSuccess, OnUpdateUserDataError);
		ShowPopup("dialogVoucherSuccess");
		voucherInput.value = String.Empty;
	}

	public void OnVoucherError(int errorCode, string message)
	{
		voucherWasSent = false;
		// Three codes map to their own dialog keys; all others share one generic key.
		switch (errorCode)
		{
			case 775:
				ShowPopup("dialogVoucherError775");
				break;
			case 776:
				ShowPopup("dialogVoucherError776");
				break;
			case 777:
				ShowPopup("dialogVoucherError777");
				break;
			default:
				ShowPopup("dialogVoucherError");
				break;
		}
		// A negative code shows noConnection after the switch has already set a dialog text. For
		// example, -1 first sets "dialogVoucherError", and that text is then overwritten in the
		// same popup.
		if (errorCode <= -1)
		{
			ShowPopup("noConnection");
		}
	}

	//set the payment dialog active
	public void OpenShopDialog(string reefId = null)
	{
		FlurryEvents.OnEnterPaymentScreen();
		SetDialogLabels();

		// A non-empty reefId marks entry through the activate button. buyProduct then appends that
		// reef to one-reef payment links.
		if (reefId != null && !string.IsNullOrEmpty(reefId))
		{
			shopEnteredThroughActivateButton = true;
			regionMapController.SetBottomBar(reefId);
			Debug.Log("Payment Dialog active with selected reef");
		}
		else
		{
			shopEnteredThroughActivateButton = false;
			Debug.Log("Payment Dialog active");
		}

		// Missing scene objects in this lookup chain throw; the exception is caught and logged, so
		// the dialog still opens.
		try
		{
			UILabel label = GameObject.Find("PaymentScreenPanel").transform.Find("PaymentScreen").transform.Find("singlespot_container/label_single_name").GetComponent<UILabel>();
			if (label != null)
			{
				label.text = ReefLocalization.GetDialog("1divespot");
			}
			if (reefId != null && !string.IsNullOrEmpty(reefId))
			{
				singleSpotTex.mainTexture = GameObject.Find("BottomBar").GetComponent<BottomBar>().txtReefImage.mainTexture;
			}
			else
			{
				singleSpotTex.mainTexture = Resources.Load("reef_default", typeof(Texture2D)) as Texture2D;
			}
			if(LimitedTimeBatch)
			{
				LimitedTimeBatch.SetActive(false);
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Exception: " + e);
		}
	}

	private bool shopEnteredThroughActivateButton = false;

	public void SetDialogActiveWithSelectedReef()
	{
		OpenShopDialog(GameObject.Find("BottomBar").GetComponent<BottomBar>().reefId);
	}

	public void SetDialogInActive()
	{
		FlurryEvents.OnEnterRegionMap();
	}

	/// <summary>
	/// Each price label i gets prices[i], and each old-price label i gets twice prices[i + 1]. For
	/// example, prices [2, 5, 10] give price labels "€2", "€5" and "€10", and old-price labels
	/// "€10" and "€20". Labels without a matching price keep their text.
	/// </summary>
	public void OnGetPrices(List<float> prices)
	{
		if (Debug.isDebugBuild)
			Debug.Log("Received prices from server: " + prices.Count);
		if (priceLabels != null)
		{
			for (int i = 0; i < priceLabels.Count; i++)
			{
				if (i < prices.Count && priceLabels[i] != null)
				{
					priceLabels[i].text = "€" + prices[i] + string.Empty;
				}
			}
		}
		if (oldPriceLabels != null)
		{
			for (int i = 0; i < oldPriceLabels.Count; i++)
			{
				if (((i + 1) < prices.Count) && oldPriceLabels[i] != null)
				{
					oldPriceLabels[i].text = "€" + (prices[i + 1] * 2) + string.Empty;
				}
			}
		}
	}

	public void OnGetPricesError(int errorCode, string error)
	{
		Debug.LogError("Failed to get Prices [code " + errorCode + "]: " + error);
	}

	private void SetDialogLabels()
	{
		try
		{
			appConfig.HttpGetPricesRequest(OnGetPrices, OnGetPricesError);
		}
		catch (Exception e)
		{
			Debug.Log("Exception SetDialogLabels in pc : " + e);
		}
	}

	/// <summary>
	/// Dims the full-pack container to 30% alpha once the bundle has been bought. It never restores
	/// the alpha.
	/// </summary>
	private void AllPackGrayOut()
	{
		bool allRedSeaReefsPurchased =
			Unibiller.GetPurchaseCount(Unibiller.AllPurchasableItems[ALL_REEFS_INDEX]) > 0;
		if (allRedSeaReefsPurchased)
		{
			GameObject.Find("PaymentScreenPanel").transform.Find("PaymentScreen").transform.Find(
				"packs_container/center_container/full_pack_container").GetComponent<UIWidget>().alpha = 0.3f;
		}
	}

	private void onBillerReady(UnibillState state)
	{
		Debug.Log("onBillerReady:" + state);
	}

	/// <summary>
	/// Copies the raw UTF-16 code units, two bytes per char in platform byte order, with no
	/// encoding step. For example, "ab" yields 4 bytes.
	/// </summary>
	static byte[] GetBytes(string str)
	{
		byte[] bytes = new byte[str.Length * sizeof(char)];
		System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
		return bytes;
	}

	private void onPurchased(PurchaseEvent e)
	{
		Debug.Log("Purchase OK: " + e.PurchasedItem.Id);
		if (Debug.isDebugBuild)
			Debug.Log("restoration: " + restorationSuccess + ", receipt: " + e.Receipt + ", price: " + e.PurchasedItem.localizedPriceString);

			if (Debug.isDebugBuild)
				Debug.Log(String.Format("{0} has now been purchased {1} times.", e.PurchasedItem.name,
				                        Unibiller.GetPurchaseCount(e.PurchasedItem)));

			// Stored so BoughtProductIsOneReef can later tell whether a single-reef license must
			// be requested.
			currentlyPurchasedProduct = e.PurchasedItem;
			purchaseItem.Update(global::PurchaseState.PurchaseDone);

			purchaseItem.SetPurchaseEvent(e);
			purchaseItem.SetPurchasedItem(e.PurchasedItem);
	}

	private void onCancelled(PurchasableItem item)
	{
		purchaseItem.Update(global::PurchaseState.PurchaseCancelled);
		Debug.Log("Purchase cancelled: " + item.Id);

		// Clearing both flags lets a new purchase start after a store-side cancel.
		appConfig.paymentInProgress = false;

		purchaseRequestWasSent = false;
	}

	private void onFailed(PurchasableItem item)
	{
		purchaseItem.Update(global::PurchaseState.PurchaseFailed);
		appConfig.paymentInProgress = false;

		purchaseRequestWasSent = false;
		ShowPopup("paymentError");
		Debug.Log("Purchase failed: " + item.Id);
	}

	void ServerSideVerificationRequest(string productId, string price, string data)
	{
		currentlyPurchasedProduct = Unibiller.GetPurchasableItemById(productId);
		Dictionary<string, string> kvp = new Dictionary<string, string>();
	}

	/// <summary>
	/// Reference comparison against the object in the single-reef slot.
	/// </summary>
	public bool BoughtProductIsOneReef()
	{
		return currentlyPurchasedProduct == Unibiller.AllPurchasableItems[ONE_REEF_INDEX];
	}

	/// <summary>
	/// Posts each dictionary entry as a form field to serverUrl + verificationFileName. bool.Parse
	/// accepts only "true" or "false" (case-insensitive) and throws FormatException on any other
	/// body. False ends with a popup; true refreshes user data and, for a one-reef product, also
	/// buys the license for the reef selected in the bottom bar.
	/// </summary>
	IEnumerator WaitForRequest(Dictionary<string, string> dic)
	{
		BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new Uri(serverUrl + verificationFileName), BestHTTP.HTTPMethods.Post, null);
		foreach (string key in dic.Keys)
		{
			request.AddField(key, dic[key]);
		}
		request.Send();
		yield return StartCoroutine(request);

		purchaseRequestWasSent = false;

		if (request.Response != null)
		{
			if (!bool.Parse(request.Response.DataAsText))
			{
				Debug.LogError("The receipt could not be verified.");
				ShowPopup("receiptVerificationFailed");
				if (Debug.isDebugBuild && request.Exception != null)
				{
					Debug.Log("Verification URL error: Payment server No response received: " + (request.Exception != null
						? request.Exception.Message + "\n" + request.Exception.StackTrace
						: "No Exception"));
				}
				// "this." is needed because the local appConfig declared below shadows the field
				// inside this block.
				this.appConfig.paymentInProgress = false;
				yield break;
			}

			AppConfig appConfig = GameObject.Find("App Config").GetComponent<AppConfig>();

			if (BoughtProductIsOneReef())
			{
				string reefId = GameObject.Find("BottomBar").GetComponent<BottomBar>().GetSelectedReefId();
				appConfig.HttpBuyReefLicenseRequest(appConfig.userId, reefId, OnBuyReefLicenseSuccess, OnBuyReefLicenseError);
			}
			appConfig.HttpUserRequest(appConfig.userId, OnUpdateUserDataSuccess, OnUpdateUserDataError);
		}
		else
		{
			appConfig.paymentInProgress = false;
			ShowPopup("paymentOnlineError");
			Debug.LogError("Verification URL error: Payment server No response received: " +
				(request.Exception != null
					? request.Exception.Message + "\n" + request.Exception.StackTrace
					: "No Exception"));
		}
	}

	/// <summary>
	/// Shared completion for payments and vouchers. A pending purchaseItem takes precedence, then
	/// voucherItem; with neither, an error is reported. Credits are copied from the server's user
	/// in every case.
	/// </summary>
	public void OnUpdateUserDataSuccess(AppConfig.User user)
	{
		if (Debug.isDebugBuild)
			Debug.Log("OnUpdateUserDataSuccess");
		appConfig.paymentInProgress = false;

		if (purchaseItem != null)
		{
			purchaseItem.Update(global::PurchaseState.ItemDelivered);
			SendPurchaseEvent(purchaseItem, purchaseItem.PurchasedItem);
			purchaseItem = null;
		}
		else if (voucherItem != null)
		{
			FlurryEvents.OnRedeemedVoucher(voucherItem.code);
			voucherItem = null;
		}
		else
		{
			FlurryEvents.SendError(FlurryEvents.ErrorType.ShopSystem, "PurchasedItem+VoucherItem_Null",
			                       "platform=" + Application.platform);
		}
		appConfig.user.credits = user.credits;

		if (restorationSuccess)
		{
			restorationSuccess = false;
		}
		AllPackGrayOut();
	}

	public void OnUpdateUserDataError(int errorCode, string error)
	{
		appConfig.paymentInProgress = false;
		if (purchaseItem != null)
		{
			purchaseItem.Update(global::PurchaseState.ItemNotDelivered);
			FlurryEvents.SendPurchaseException(purchaseItem.PurchaseState, purchaseItem.PurchasedItem);
		}
		// Shown as literal text rather than a localization key.
		ShowPopup("Your credits could not be updated, please login again or contact " + supportEmailAddress, true);
	}

	private string supportEmailAddress = "support@shop-support.example";

	public void OnBuyReefLicenseSuccess(string userId, float credits, string reefId)
	{
		ShowPopup("dialogBuyReefLicenseSuccess");
		FlurryEvents.OnActivateReef(reefId);
	}

	public void OnBuyReefLicenseError(int errorCode, string error)
	{
		// Codes 103 and 123 get their own dialog keys; only the 103 branch resets the popup type
		// before showing it.
		if (errorCode == 103)
		{
			PopUpManager.popUpType = PopUpManager.PopUpType.Default;
			popUpHintText.text = ReefLocalization.GetDialog("dialogBuyReefLicenseFailure103");
		}
		else if (errorCode == 123)
		{
			popUpHintText.text = ReefLocalization.GetDialog("dialogBuyReefLicenseFailure123");
		}
		else
		{
			popUpHintText.text = ReefLocalization.GetDialog("dialogBuyReefLicenseFailure");
			Debug.Log("License Error");
		}
		goPopUpHint.GetComponent<PopUpManager>().Show();
	}

	/// <summary>
	/// Sends a dummy store field. Any response at all counts as online, whatever its content.
	/// </summary>
	private IEnumerator isValidationServerOnline(Action<bool> action)
	{
		BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new Uri(serverUrl + verificationFileName), BestHTTP.HTTPMethods.Post, null);
		request.AddField("store", "bogus");
		request.Send();
		yield return StartCoroutine(request);
		if (request.Response != null)
		{
			action(true);
		}
		else
		{
			Debug.LogError("Payment server No response received: " + (request.Exception != null
				? request.Exception.Message + "\n" + request.Exception.StackTrace
				: "No Exception"));
			action(false);
		}
	}

	//triggers one divespot buy
	public void onBuyOneDivespot()
	{
		buyProduct(ONE_REEF_INDEX);
	}

	//triggers three divespots buy

	public void onBuyThreeDivespots()
	{
		buyProduct(1);
	}

	//triggers SevenDivespots buy

	public void onBuySevenDivespots()
	{
		buyProduct(2);
	}

	//triggers FifteenDivespots buy

	public void onBuyFifteenDivespots()
	{
		buyProduct(3);
	}

	//triggers ThirtyFiveDivespots buy

	public void onBuyThirtyFiveDivespots()
	{
		buyProduct(4);
	}

	//triggers AllDivespots ( all red sea ) buy

	public void onBuyAllRedSea()
	{
		// A purchase count above zero means the bundle is already owned, so a popup is shown
		// instead of a new payment.
		bool allRedSeaReefsPurchased =
			Unibiller.GetPurchaseCount(Unibiller.AllPurchasableItems[ALL_REEFS_INDEX]) > 0;
		if (!allRedSeaReefsPurchased)
		{
			buyProduct(ALL_REEFS_INDEX);
		}
		else
		{
			ShowPopup("paymentAllPackAlready");
		}
	}

	private string GenerateRandomId()
	{
		// User id followed by seconds since the Unix epoch, including the fraction. For example,
		// user 42 at 12.5 s gives "4212.5".
		return String.Empty + appConfig.user.id + (DateTime.UtcNow - new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc)).TotalSeconds;
	}
    private static void SendPurchaseEvent(PurchaseItem.Standalone item,PurchasableItem pItem)
    {
        // eventSent makes the event fire once per item, although both PollTransactionStatusSuccess
        // and OnUpdateUserDataSuccess call here.
        if (item == null || item.eventSent)
        {
            return;
        }
		// Products are categorised as "Reef" when their Id equals the single-reef slot's Id, and
		// as "Pack" otherwise.
		bool isOneReef = pItem.Id == Unibiller.AllPurchasableItems[ONE_REEF_INDEX].Id;
		float wirklicherPreis = (float)pItem.priceInLocalCurrency;

		FlurryEvents.SendPurchaseEvent(item.TransactionId,pItem.name, pItem.Id, isOneReef ? "Reef" : "Pack",
			wirklicherPreis, pItem.isoCurrencySymbol);
		FlurryEvents.SendTransactionEvent(item.TransactionId,item.store,wirklicherPreis);
        item.eventSent = true;
    }
	private static void SendCheckoutEvent(PurchaseItem item)
	{
		FlurryEvents.SendCheckoutEvent(item.InitiatedItem.name);
	}

	// new payment routine (2014 April 01)

	string GetPaymentRedirectLink(int productId)
	{
		// The link combines the license-server base, startTransactionURL, user id, the current
		// transaction id, the device id, the product Id from the given slot and the language id,
		// concatenated as is.
		string result = appConfig.useHTTPS ? appConfig.urlLicenseServerHttps : appConfig.urlLicenseServerHttp;
		result += startTransactionURL +
			"?Reference=" + appConfig.user.id +
			"&TransactionID=" + currentTransactionId +
			"&UUID=" + SystemInfo.deviceUniqueIdentifier +
			"&InAppProduct_Key=" + Unibiller.AllPurchasableItems[productId].Id +
			"&setlang=" + GUIConfig.LangID;
		return result;
	}

	public void showRedeemVoucherPanel()
	{
		if (appConfig.userRole == 0 || appConfig.userRole == AppConfig.LoginStatus.GUEST)
		{
			redirectToRegisterScreen();
			return;
		}
		if (appConfig.userRole == AppConfig.LoginStatus.USER_OFFLINE)
		{
			return;
		}
		voucherPanel.SetActive(true);
	}

	public void hideRedeemVoucherPanel()
	{
		voucherPanel.SetActive(false);
	}

	/// <summary>
	/// Closes the payment screen, logs the user out and then opens registration, in that order.
	/// </summary>
	private void redirectToRegisterScreen()
	{
		SetDialogInActive();
		header.hidePaymentScreen();
		profileInfoScreen.OnLogoutClick();
		loginScreen.showRegisterScreen();
	}

	private void buyProduct(int id)
	{
		if (appConfig.userRole == AppConfig.LoginStatus.GUEST || appConfig.userRole == 0)
		{
			redirectToRegisterScreen();
			return;
		}
		if (appConfig.userRole == AppConfig.LoginStatus.USER_OFFLINE)
		{
			ShowPopup("paymentOnlineError");
			return;
		}

		PurchasableItem item = Unibiller.AllPurchasableItems[id];

		// A new id here makes DelayedCheckPaymentPoll stop any retry chain still running for the
		// previous transaction.
		currentTransactionId = GenerateRandomId();
        purchaseItem = new PurchaseItem.Standalone(id, item, currentTransactionId, "mPay24");

        purchaseItem.Update(global::PurchaseState.PurchaseInitiated);
		if (Debug.isDebugBuild)
			Debug.Log("Starting transaction with id " + currentTransactionId);

		string link = GetPaymentRedirectLink(id);
		// Only a single-reef purchase started from a selected reef tells the server which reef to
		// license.
		if (id == ONE_REEF_INDEX && shopEnteredThroughActivateButton)
		{
			string reefId = GameObject.Find("BottomBar").GetComponent<BottomBar>().GetSelectedReefId();
			link += "&buy=" + reefId;
		}
		// Set before OpenURL so the focus loss that follows already schedules the first status
		// check.
		startedPaymentTransaction_Standalone = true;
		if (Debug.isDebugBuild)
			Debug.Log("Opening URL: " + link);
        SendCheckoutEvent(purchaseItem);
		Application.OpenURL(link);
	}

	void ShowPopup(string popupId, bool idIsText = false, PopUpManager.PopUpType popupType = PopUpManager.PopUpType.Default)
	{
		// Sets the static popup type before Show, so the type applies to whichever popup shows
		// next.
		PopUpManager.popUpType = popupType;
		if (idIsText)
		{
			popUpHintText.text = popupId;
		}
		else
		{
			popUpHintText.text = ReefLocalization.GetDialog(popupId);
		}
		goPopUpHint.GetComponent<PopUpManager>().Show();
	}

	void GrayOutBuyButtons()
	{
		GrayOutButton(buttonLabel7);
		GrayOutButton(buttonLabel15);
		GrayOutButton(buttonLabel35);
		GrayOutButton(buttonLabelRedSea);
	}

	/// <summary>
	/// Removes the colour switcher and any event trigger so the button stops reacting. It then
	/// applies the disabled colours and the "comingsoon" key.
	/// </summary>
	void GrayOutButton(UILabel buttonLabel)
	{
		Destroy(buttonLabel.gameObject.GetComponent<SwitchObjectsColour>());
		buttonLabel.gameObject.GetComponent<ReefLocalize>().localizationKey = "comingsoon";
		buttonLabel.gameObject.GetComponent<SetObjectsColour>().colour = "paymentNormalDisabled";
		buttonLabel.gameObject.GetComponent<SetObjectsColour>().colourHoverTouch = "paymentHoverDisabled";
		buttonLabel.gameObject.GetComponent<SetObjectsColour>().SetColours();

		if(buttonLabel.gameObject.GetComponent<UIEventTrigger>() != null)
		{
			Destroy(buttonLabel.gameObject.GetComponent<UIEventTrigger>());
		}
	}

	private Header header;
	private BackButton backbutton;
	private ProfileInfoScreen profileInfoScreen;
	private LoginScreen loginScreen;
	GameObject voucherPanel;


	private PurchasableItem currentlyPurchasedProduct;
	/// <summary>
	/// Current payment shared by buyProduct, the store callbacks and the status polling.
	/// OnUpdateUserDataSuccess sets it to null.
	/// </summary>
	private PurchaseItem.Standalone purchaseItem;
}
