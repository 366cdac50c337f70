/*
 * Runs in-app purchases through Unity IAP on the store platforms or through PaymentWall on
 * kTapTap, then has the server validate each purchase. IAPReadyRequest drives the whole flow: it
 * makes sure the store is initialized, asks the server for a developer payload and calls Purchase.
 * On success it builds a validation request, saves it to PlayerPrefs before sending it, and keeps
 * it there until validation succeeds. Store results come back through a single m_currentCallback
 * slot that Purchase fills, so only one purchase can be waited on at a time.
 */
using UnityEngine;

using ElneFen.Logic;

using System;
using System.Collections.Generic;

using UnityEngine.Purchasing;
using BPProtocol;
using BPProtocol.Utility;
using BPClient.Logic;
using PelbeLor.Library;

public class IAPManager : TMonoSingleton<IAPManager>, IStoreListener
{
	/// <summary>
	/// Pairs a store product ID with the Unity IAP product type it is registered under in
	/// unityPurchasingInitialize.
	/// </summary>
	public struct PurchasingData
	{
		public string productId;
		public ProductType type;
	}

	/// <summary>
	/// Prefix of the PlayerPrefs key for the pending validation request; the user UID is appended,
	/// so each account keeps its own entry.
	/// </summary>
	private const string purchaseValidationRequestKeyString = "PurchaseValidationRequestKeyString";

    /// <summary>
    /// Initialize sets this to a Kakao store variant; since the field is public, kTapTap and the
    /// other values can only come from outside that method.
    /// </summary>
    public IAPPlatformType Platform;

    /// <summary>
    /// Kept between initializations and replaced only while no store controller exists; otherwise a
    /// later initialization adds products to the same builder again.
    /// </summary>
    ConfigurationBuilder m_builder;
    List<PurchasingData> m_purchasingDataList; 

    /// <summary>
    /// Set by Reinitialize and run once by OnInitialized, which then clears it.
    /// </summary>
    private Action m_initlaizedEvent;

    private IStoreController m_storeController; // 구입 프로세스를 전부 처리한다. 
    private IExtensionProvider m_extensionProvider;

    /// <summary>
    /// The one pending purchase handler. It receives a success flag, the store event args (null on
    /// failure and on PaymentWall success) and an error text.
    /// </summary>
    private Action<bool, PurchaseEventArgs, string> m_currentCallback;

    public override void Initialize()
    {
        // iPhone players use the Kakao App Store variant; every other runtime, the editor
        // included, uses the Kakao Google Play variant.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Platform = IAPPlatformType.kAppStoreKakao;
        }
        else
        {
            Platform = IAPPlatformType.kGooglePlayKakao;
        }
    }

	/// <summary>
	/// Must be called before Reinitialize or any purchase flow, because both read
	/// m_purchasingDataList. kTapTap skips Unity IAP, since its purchases go through PaymentWall.
	/// </summary>
	public void SetProducts(List<PurchasingData> purchasingDataList)
	{
		m_purchasingDataList = purchasingDataList;

		if (Platform != IAPPlatformType.kTapTap)
		{
			unityPurchasingInitialize();

		}
	}

	private void unityPurchasingInitialize()
	{
		if (m_storeController == null)
		{
			m_builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		}

		// Registers each product with the type given in its PurchasingData.
		for(int index = 0; index < m_purchasingDataList.Count; index++)
		{
			m_builder.AddProduct(m_purchasingDataList[index].productId, m_purchasingDataList[index].type);
		}

		UnityPurchasing.Initialize(this, m_builder);
	}

	/// <summary>
	/// Works like unityPurchasingInitialize, except that every product is registered as Consumable
	/// whatever type SetProducts supplied, and taskDone is kept to run when OnInitialized fires. If
	/// initialization fails, OnInitializeFailed leaves taskDone stored and uncalled.
	/// </summary>
	public void Reinitialize(Action taskDone)
	{
		m_initlaizedEvent = taskDone;

		if (m_storeController == null)
		{
			m_builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		}

		for (int index = 0; index < m_purchasingDataList.Count; index++)
		{
			m_builder.AddProduct(m_purchasingDataList[index].productId, ProductType.Consumable);
		}

		UnityPurchasing.Initialize(this, m_builder);
	}

    public override void Destroy()
    {
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) 
    {
        m_storeController = controller;
        m_extensionProvider = extensions;

        // Runs the pending continuation once; clearing it keeps a later re-initialization from
        // repeating the deferred purchase flow.
        if (m_initlaizedEvent != null)
        {
            m_initlaizedEvent();
            m_initlaizedEvent = null;
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }

    //결제 완료후 결제 데이터를 처리한다
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEventArgs)
    {
        // The callback runs synchronously, so the IAPReadyRequest handler has already saved the
        // validation request to PlayerPrefs before Complete is returned. A purchase that arrives
        // with no handler waiting is still completed but is reported to nobody.
        if(m_currentCallback != null)
        {
            m_currentCallback(true, purchaseEventArgs, string.Empty);
            m_currentCallback = null;
        }
        
        return PurchaseProcessingResult.Complete;
    }

    //결제 실패
    public void OnPurchaseFailed(Product product, PurchaseFailureReason purchaseFailureReason)
    {
        // A failure reports the store's reason name as the error text, then clears the handler.
        if (m_currentCallback != null)
        {
            m_currentCallback(false, null, purchaseFailureReason.ToString());
            m_currentCallback = null;
        }
    }

    public bool IsInitialized()
    {
        // kTapTap counts as always initialized because it needs no Unity IAP controller.
        return Platform == IAPPlatformType.kTapTap || (m_storeController != null && m_extensionProvider != null);
    }

    public ProductMetadata GetMetaData(string id)
    {
        // Returns null for kTapTap, before initialization, or when the store has no product with
        // that ID.
        switch (Platform)
        {
            case IAPPlatformType.kTapTap:
                return null;
        }

        if (IsInitialized())
        {
            return m_storeController.products.WithID(id) != null ? m_storeController.products.WithID(id).metadata : null;
        }
        return null;
    }

    //iapData의 ID로 인앱 결제를 요청한다.
    public void Purchase(int iapDataID, string payload, Action<bool, PurchaseEventArgs, string> callback)
    {
        string productID = GetProductID(iapDataID);

        // Stored before any check so that the failure branches below can report through it; a new
        // call replaces any handler still waiting.
        m_currentCallback = callback;
        // A Platform value not listed in this switch leaves the handler stored and never called.
        switch (Platform)
        {
            case IAPPlatformType.kAppStore:
            case IAPPlatformType.kGooglePlay:
            case IAPPlatformType.kAppStoreKakao:
            case IAPPlatformType.kGooglePlayKakao:
			{
					if (IsInitialized() == false)
					{
						m_currentCallback(false, null, "Is not Initialized.");
						return;
					}

					Product iapproduct = m_storeController.products.WithID(productID);
					if (iapproduct != null)
					{
						if (iapproduct.availableToPurchase)
						{
							// This only starts the store flow; the outcome arrives later through
							// ProcessPurchase or OnPurchaseFailed.
							m_storeController.InitiatePurchase(iapproduct, payload);
						}
						else
						{
							m_currentCallback(false, null, "Is not available to purchase.");
						}
					}
					else
					{
						m_currentCallback(false, null, "ProductID is invalid.");
					}
				}
				break;
            case IAPPlatformType.kTapTap:
                {
                    // The PaymentWall request carries price_taptap parsed as a CNY amount, the
                    // localized title, the user UID, the server payload and the account join date
                    // as a Unix timestamp string. OnPaymentWallResult is the method that passes a
                    // PaymentWall outcome to the handler stored above.
                    long joinDataTimestamp = ElneFen.Data.TimeUtility.GetUnixTimestamp(ClientDataManager.Instance.JoinDate);
                    var iapInfo = LogicDataManager.Instance.IAPDataStorage.IAPDataDict[iapDataID];

                    PaymentWall.Instance.StartPurchase(double.Parse(iapInfo.price_taptap), "CNY", LogicDataManager.Instance.StringBagStorage.GetString(iapInfo.title), GetProductID(iapDataID), UserManager.Instance.UserProperty.userUID, payload, joinDataTimestamp.ToString(), false, false);
                }
                break;
        }
        
    }

    public void SavePriceString(string id, string priceString)
    {
        // Key example: id "gem_100" gives "pricestring_gem_100", which is the same key
        // LoadPriceString reads.
        PlayerPrefs.SetString(string.Format("pricestring_{0}", id), priceString);
    }

    public string LoadPriceString(string id, ElneFen.Logic.IAPData iapData)
    {
        string key = string.Format("pricestring_{0}", id);
        // A saved price string takes precedence over every table price.
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetString(key);
        }

        // kTapTap shows price_cn whatever the language, the same column used for Simplified
        // Chinese.
        if (Platform == IAPPlatformType.kTapTap)
        {
            return iapData.price_cn;
        }
        else
        {
            if (LogicDataManager.Instance.StringBagStorage.CurrentLanguage == SupportLanguage.kKorean)
            {
                return iapData.price_kr;
            }
            else if (LogicDataManager.Instance.StringBagStorage.CurrentLanguage == SupportLanguage.kJapanese)
            {
                return iapData.price_jp;
            }
            else if (LogicDataManager.Instance.StringBagStorage.CurrentLanguage == SupportLanguage.kChineseSC)
            {
                return iapData.price_cn;
            }
            else if (LogicDataManager.Instance.StringBagStorage.CurrentLanguage == SupportLanguage.kChineseTC)
            {
                return iapData.price_tw;
            }
            else if (LogicDataManager.Instance.StringBagStorage.CurrentLanguage == SupportLanguage.kGerman)
            {
                return iapData.price_de;
            }
            else if (LogicDataManager.Instance.StringBagStorage.CurrentLanguage == SupportLanguage.kBrazilPortuguese)
            {
                return iapData.price_br;
            }
            else if (LogicDataManager.Instance.StringBagStorage.CurrentLanguage == SupportLanguage.kFrench)
            {
                return iapData.price_fr;
            }
            else if (LogicDataManager.Instance.StringBagStorage.CurrentLanguage == SupportLanguage.kSpanish)
            {
                return iapData.price_es;
            }
            else if (LogicDataManager.Instance.StringBagStorage.CurrentLanguage == SupportLanguage.kRussian)
            {
                return iapData.price_ru;
            }
            else
            {
                // Any language not listed above falls back to price_en.
                return iapData.price_en;
            }
        }
    }

    public string GetProductID(int iapDataId)
    {
        var iapdata = LogicDataManager.Instance.IAPDataStorage.IAPDataDict[iapDataId];
        // Stays empty for a Platform value not handled below.
        string productID = string.Empty;
        switch (Platform)
        {
            case IAPPlatformType.kAppStore:
                productID = iapdata.apple;
                break;
            case IAPPlatformType.kGooglePlay:
                productID = iapdata.google;
                break;
            case IAPPlatformType.kAppStoreKakao:
                productID = iapdata.kakao_apple;
                break;
            case IAPPlatformType.kGooglePlayKakao:
                productID = iapdata.kakao_google;
                break;
            case IAPPlatformType.kTapTap:
                productID = iapdata.taptap;
                break;
        }
        return productID;
    }

    // iapReadyRequest
    public void IAPReadyRequest(int iapDataId, Action<string, RewardResultInfo> taskDone)
    {
        // If the store is not ready, this whole body is deferred until OnInitialized. If
        // initialization then fails, it never runs and the loading indicator is never shown.
        checkAndPurchaseRequest(() =>
        { 
            // Loading 활성화
            UIManager.Instance.OnLoadingActive(true); 

            var iapInfo = LogicDataManager.Instance.IAPDataStorage.IAPDataDict[iapDataId];

            // kiapReadyRequest 요청
            IAPReadyRequest iapReadyRequest = new IAPReadyRequest();
            iapReadyRequest.IapID = iapDataId;
            iapReadyRequest.PlatformType = Platform;
            iapReadyRequest.Region = ApplicationMain.CountryCode;

            // The server's ready result supplies the DeveloperPayload, which is attached to the
            // store purchase and echoed back in the validation request.
            NetworkManager.Instance.RequestMessage<IAPReadyRequest, IAPReadyResult>(iapReadyRequest, (readyResult) => 
            {
                // 구매 버튼 누름시
                Purchase(iapDataId, readyResult.DeveloperPayload,
                 (success, purchaseResult, purchaseError) => 
                            {
                                if(success == true)
                                {
                                    // kiapValidationRequest 요청
                                    IAPValidationRequest iapValidationRequest = new IAPValidationRequest();
                                    iapValidationRequest.DeveloperPayload = readyResult.DeveloperPayload;
                                    iapValidationRequest.IapID = iapDataId;
                                    // A PaymentWall success passes null event args, so kTapTap
                                    // sends an empty receipt.
                                    iapValidationRequest.Receipt = Platform == IAPPlatformType.kTapTap ? string.Empty : purchaseResult.purchasedProduct.receipt;
                                    iapValidationRequest.PlatformType = Platform;
                                    iapValidationRequest.Region = ApplicationMain.CountryCode;

                                    // Saved before the network call so that the request is kept if
                                    // validation fails; RequestIAPValidation deletes it only after
                                    // the server accepts it.
                                    SaveValidationRequestMessage(ClientDataManager.Instance.UserUID, iapValidationRequest);

                                    RequestIAPValidation(iapValidationRequest, (validationError, rewardResult) => 
                                    {
                                        // Every path that ends the flow hides the loading
                                        // indicator; here taskDone runs before the indicator is
                                        // hidden.
                                        taskDone(validationError, rewardResult);
                                        UIManager.Instance.OnLoadingActive(false);
                                    });
                                }
                                else
                                {
                                    taskDone(purchaseError, null);
                                    UIManager.Instance.OnLoadingActive(false);
                                }
                             });

            }, (readyError) => 
            {
                taskDone(readyError.ToString(), null);
                UIManager.Instance.OnLoadingActive(false);
            }, 10f);

        });
    }

    private void checkAndPurchaseRequest(Action task) 
    {
        if (IsInitialized() == false) // 스토어에 아이템 목록 정보가 없기 때문에 구매를 할 수 없으니 먼저 준비를 시키는 것 2018.11.22
        {
            // Reinitialize hands task to OnInitialized, so it runs only once the store controller
            // exists.
            Reinitialize(task);
        }
        else if (task != null)
        {
            task();
        }
    }

    //1 케이스
    // 유니티 Purchasing을 이용한 구매
    // Info : iapValidation은 결제영수증에 대한 검증 절차이다
    public void RequestIAPValidation(IAPValidationRequest iapValidationRequest, Action<string, RewardResultInfo> taskDone)
    {
        NetworkManager.Instance.RequestMessage<IAPValidationRequest, IAPValidationResult>(iapValidationRequest, validationResult => 
        {
            // The saved request is cleared and taskDone receives an empty error string before the
            // purchase is logged to analytics.
            ClearValidationRequestMessage(ClientDataManager.Instance.UserUID);

            taskDone(string.Empty, validationResult.RewardResult);

            var iapInfo = LogicDataManager.Instance.IAPDataStorage.IAPDataDict[iapValidationRequest.IapID];
            string productID = GetProductID(iapValidationRequest.IapID);
            var eventData = new Dictionary<string, object>();
            eventData["productId"] = iapValidationRequest.IapID;
            eventData["platform"] = iapValidationRequest.PlatformType.ToString();

            // Fabric 통계 기능
            // Purchase 구매 탬플릿 : participates in the store's view, or is used when a customer purchases an item in your app. This method tracks purchases made by your users.
            if (Platform == IAPPlatformType.kTapTap)
            {
                Fabric.Answers.Answers.LogPurchase(decimal.Parse(iapInfo.price_taptap), "CNY", null, productID, null, null, eventData);
            }
            else
            {
                ProductMetadata productMetaData = GetMetaData(productID);
                if (productMetaData != null)
                {
                    Fabric.Answers.Answers.LogPurchase((decimal)productMetaData.localizedPrice, productMetaData.isoCurrencyCode, null, productID, null, null, eventData);

                    SPASIgaworksSupport.AdBrixPurchase(iapValidationRequest.DeveloperPayload, iapValidationRequest.IapID.ToString(), productID, (double)productMetaData.localizedPrice, 1, productMetaData.isoCurrencyCode);
                }
            }

        }, (validationError) => 
        {
            // On failure the saved request stays in PlayerPrefs, so it can be fetched again with
            // GetValidationRequestMessage.
            taskDone(validationError.ToString(), null);
        }, 10f);
    }

    //2케이스
    //페이먼트 월을 이용한 구매
    //인앱 결재 준비 끝낸 시점에서 이쪽으로 넘어옴
    public void OnPaymentWallResult(PaymentWallResult result)
    {
        // Only SUCCESSFUL counts as success; every other result is reported as an error text
        // carrying the result name.
        if(result == PaymentWallResult.SUCCESSFUL)
        {
            m_currentCallback(true, null, null);
        }
        else
        {
            m_currentCallback(false, null, "PaymentWall Result : " + result.ToString());
        }
    }

    // 인앱 결제 검증 요청 메세지를 검색
    public IAPValidationRequest GetValidationRequestMessage(string uid)
    {
        // Reverses SaveValidationRequestMessage: base64url text becomes bytes, then protobuf
        // becomes the request. Returns null when nothing is saved for this UID.
        string saveKey = purchaseValidationRequestKeyString + uid;

        if (PlayerPrefs.HasKey(saveKey))
        {
            string base64Message = PlayerPrefs.GetString(saveKey);
            byte[] messageBytes = HttpBinaryEncodingUtility.FromBase64UrlString(base64Message);
            IAPValidationRequest iapValidationRequest = ProtobufUtility.Deserialize<IAPValidationRequest>(messageBytes);

            return iapValidationRequest;
        }
        return null;
    }

    // 인앱 결제 검증 요청 메세지를 저장
    public void SaveValidationRequestMessage(string uid, IAPValidationRequest requestMessage)
    {
        string saveKey = purchaseValidationRequestKeyString + uid;
        // The protobuf bytes are stored as base64url text because PlayerPrefs holds strings. There
        // is one entry per UID, and the next save overwrites it.
        byte[] messageBytes = ProtobufUtility.Serialize(requestMessage);
        string base64Message = HttpBinaryEncodingUtility.ToBase64UrlString(messageBytes);

        PlayerPrefs.SetString(saveKey, base64Message);
    }

    // 인앱 결제 검증 요청 메세지를 삭제
    public void ClearValidationRequestMessage(string uid)
    {
        string saveKey = purchaseValidationRequestKeyString + uid;
        PlayerPrefs.DeleteKey(saveKey);
    }

}
