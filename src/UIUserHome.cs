/*
 * Drives the home screen in two modes, chosen by SetUserHome: the player's own room, where
 * decorations are listed by category and placed on cell grids, and a friend's room, which shows
 * the friend's profile, characters and decorations. Initialize must run first, because it resolves
 * every child object and the DecorationManager that the other methods use. In own-home mode a list
 * item calls PlacedDecorationItem, activePlaceDecorationItem opens the placement pack, and drag
 * events move it across a 20-column grid. OnClickPlaceDecoItem or OnClickCancel then ends the
 * placement. The placed-cell dictionary, the current placement data and its grid index are shared
 * by all of these steps. Close compares the live decoration list with the snapshot taken on entry
 * and sends only the entries that differ.
 */
using ElneFen.Logic;
using BPProtocol;
using PelbeLor.Library;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIUserHome : UIBase
{
    /// <summary>
    /// Values start at 1 because the value is stored in PlayerPrefs as is and OnChangeSortToggle
    /// turns it into a zero-based array index by subtracting 1.
    /// </summary>
    public enum SortDecoType
    {
        kCollected = 1,
        kCharacter,
    }

    public Sprite[] DecortaionBack;
    public Color[] DecorationNameColor;

    #region home view
    private GameObject m_collectionPanel;
    private GameObject m_friendPanel;
    private ToggleGroup m_decoToggleGroup;
    private Transform m_decoItemsContentTransform;

    private const string m_kFriendHomeCharacterItemPath = "Prefabs/UI/UIFriendHomeCharacterItem";
    private const string m_kDecoItemTogglePath = "Prefabs/UI/UIDecoItemToggle";
    private const string m_kDecoSelectCellItemPath = "Prefabs/UI/UIDecoSelectCellItem";
    private const string m_kDecorationItemPath = "Prefabs/UI/UIDecorationItem";

    /// <summary>
    /// Every decoration definition, grouped by category, in the order set by isCompareSortDecoType;
    /// setDecorationItem reads one category list to build the scroll view.
    /// </summary>
    private Dictionary<DecorationType, List<DecorationData>> m_decorationDict;
    /// <summary>
    /// Width and height of one grid cell in screen pixels, used by OnDrag to turn a pointer offset
    /// into whole-cell steps.
    /// </summary>
    private float m_sellSizeX;
    private float m_sellSizeY;
    /// <summary>
    /// Whether the placement pack's current footprint is free; OnClickPlaceDecoItem refuses to
    /// place while it is false.
    /// </summary>
    private bool m_isPlaceAbleCell = false;

    private List<Image> m_furnitureGridCellList;
    private List<Image> m_rugGridCellList;
    private List<Image> m_wallDecorationGridCellList;
    /// <summary>
    /// Refers to one of the three grid lists above and does not copy it, so cell colours set
    /// through it land on the real grid cells.
    /// </summary>
    private List<Image> m_currentTypeGridCellList; //m_currentPlaceDecorationData의 타입에 따라 매번 바뀌는 grid리스티 

    private List<UIDecorationItem> m_uiDecorationItemList;
    /// <summary>
    /// Number of pooled list items that are active for the current category; entries at and beyond
    /// this count are hidden leftovers.
    /// </summary>
    private int m_currenItemCount = 0;

    //Decoration Data
    private DecorationManager m_decorationManager;
    /// <summary>
    /// Occupied cell indices for each grid category, where a cell index is row * 20 + column.
    /// Wallpaper and flooring have no entry.
    /// </summary>
    private Dictionary<DecorationType, List<int>> m_placedDecoIndexDict = null;
    private DecorationData m_currentPlaceDecorationData = null;

    private RectTransform m_currentPlaceItemPackRect = null;
    private RectTransform m_buttonLayoutRect = null;
    private HorizontalLayoutGroup m_buttonLayoutGroup = null;
    private Image m_currentPlaceItemImage = null;
    private UIDecorationItem m_currentUIDecorationItem = null;
    /// <summary>
    /// First (lowest) cell of the footprint being placed: the footprint spans Width columns to the
    /// right and Height rows of +20 from it.
    /// </summary>
    private int m_currentPlaceitemIndex = 0;
    /// <summary>
    /// Grid index at the start of the current drag; OnDrag always measures offsets from this and
    /// not from the last position.
    /// </summary>
    private int m_movingPlaceItemIndex = 0;

    /// <summary>
    /// Last whole-cell drag offsets that passed the bounds checks. OnDrag reuses them when a new
    /// offset would leave the grid.
    /// </summary>
    private int m_preDeltaX;
    private int m_preDeltaY;

    private ScrollRect m_decoItemScrollRect = null;

    private UIDecoItemToggle m_ToggleWallpaper = null;
    private GameObject m_placeButtonGo = null;

    private bool m_isPreview = false;

    private Transform m_wallPaperTranform = null;
    private Transform m_flooringTransform = null;

    private DecorationType m_currentToggleType = DecorationType.kWallpaper;

    /// <summary>
    /// Copy of the (DecoID, Index) pairs made when the own home opens, and SendChangedDecoList
    /// compares against it.
    /// </summary>
    private List<DecoInfo> m_initDecoList = null;

    private SortDecoType m_currentSortDecoType = SortDecoType.kCollected;
    [SerializeField]
    private TMPro.TextMeshProUGUI m_textCurrentSortType = null;
    [SerializeField]
    private TMPro.TextMeshProUGUI m_textSortColleted = null;
    [SerializeField]
    private TMPro.TextMeshProUGUI m_textCharacterType = null;
    [SerializeField]
    private GameObject[] m_sortCheckGos = null;
    [SerializeField]
    private GameObject m_sortArrowGo = null;
    [SerializeField]
    private GameObject m_sortGroupGo = null;
    [SerializeField]
    private Toggle m_toggleSortType = null;

    /// <summary>
    /// Set when an item is bought so the next category switch re-sorts, because the collected sort
    /// order depends on ownership.
    /// </summary>
    private bool m_isBuyItemNow = false;
    #endregion home view

    #region friend view
    [SerializeField]
    private TMPro.TextMeshProUGUI m_textCurrentFriendSortToggle = null;
    [SerializeField]
    private TMPro.TextMeshProUGUI m_textFriendSortGrade = null;
    [SerializeField]
    private TMPro.TextMeshProUGUI m_textFriendSortType = null;
    [SerializeField]
    private GameObject[] m_sortFriendCheckGos = null;
    [SerializeField]
    private GameObject m_sortFriendArrowGo = null;
    [SerializeField]
    private GameObject m_sortFriendGroupGo = null;
    [SerializeField]
    private Toggle m_toggleFriendCharacterType = null;
    [SerializeField]
    private UICharacterList m_uiCharacterList = null;
    [SerializeField]
    private Text m_textFriendName = null;
    [SerializeField]
    private RawImage m_userTexture = null;
    [SerializeField]
    private TMPro.TextMeshProUGUI m_textStageLevel = null;
    [SerializeField]
    private TMPro.TextMeshProUGUI m_textStarScore = null;
    [SerializeField]
    private GameObject m_buttonOffCharacter = null;
    [SerializeField]
    private GameObject m_buttonOnCharacter = null;
    [SerializeField]
    private GameObject m_updateDisableBack = null;

    private bool m_isMyhome = false;

    private List<CharacterData> m_chracterList = null;
    private List<UICharacterData> m_uiCharacterDataList = null;
    private CharacterSortType m_currentCharacterSortType = CharacterSortType.kGrade;
    private GameObject m_characterGo = null;

    /// <summary>
    /// Character scale captured before any halving, so halving always starts from the original and
    /// does not compound across calls.
    /// </summary>
    private Vector3 m_originalCharacterScale;
    #endregion friend view

    #region transform rect
    [SerializeField]
    private RectTransform m_collectionRect = null;
    [SerializeField]
    private RectTransform m_friendRect = null;
    [SerializeField]
    private RectTransform m_selectRect = null;
    [SerializeField]
    private RectTransform m_characterToggleRect = null;
    [SerializeField]
    private RectTransform m_buttonCloseRect = null;
    [SerializeField]
    private RectTransform m_collectionScrollViewRect = null;
    [SerializeField]
    private RectTransform m_collectionBottomRect = null;
    [SerializeField]
    private RectTransform m_friendScrollViewRect = null;
    [SerializeField]
    private RectTransform m_friendBottomRect = null;
    [SerializeField]
    private SpriteMask m_friendSpriteMask = null;
    [SerializeField]
    private RectTransform m_UserTextureImageRect = null;
    #endregion transform rect

    private int m_nameHash;
    private float m_anitime = -1f;

    #region UIBase Method
    /// <summary>
    /// Resolves child objects by fixed hierarchy paths and the DecorationManager by scene object
    /// name; any renamed path makes a lookup fail here.
    /// </summary>
    public override void Initialize()
    {
        m_collectionPanel = transform.Find("CollectionPanel").gameObject;
        m_friendPanel = transform.Find("FriendPanel").gameObject;

        m_decoItemScrollRect = transform.Find("CollectionPanel/Scroll View").GetComponent<ScrollRect>();
        m_decoItemsContentTransform = transform.Find("CollectionPanel/Scroll View/Viewport/Content");
        m_decoToggleGroup = transform.Find("CollectionPanel/TogglesLayout").GetComponent<ToggleGroup>();

        m_ToggleWallpaper = m_decoToggleGroup.transform.Find("UIDecoItemToggle").GetComponent<UIDecoItemToggle>();

        m_currentPlaceItemPackRect = transform.Find("SelectPanel/CurrentItemPack").GetComponent<RectTransform>();
        m_buttonLayoutRect = m_currentPlaceItemPackRect.transform.Find("ButtonLayout").GetComponent<RectTransform>();
        m_buttonLayoutGroup = m_buttonLayoutRect.GetComponent<HorizontalLayoutGroup>();
        m_currentPlaceItemImage = m_currentPlaceItemPackRect.transform.Find("CurrentItem").GetComponent<Image>();
        m_placeButtonGo = m_currentPlaceItemPackRect.transform.Find("ButtonLayout/SelectButton").gameObject;

        m_wallPaperTranform = transform.Find("SelectPanel/WallPaperGrid");
        m_flooringTransform = transform.Find("SelectPanel/FlooringGrid");

        m_decorationManager = GameObject.Find("DecorationPrefab").GetComponent<DecorationManager>();
        m_originalCharacterScale = m_decorationManager.CharacterTransform.localScale;
        m_decorationManager.Initialize();

        // With a resolution margin, the three main panels lose half the margin at their top edge.
        // On iPhone the scroll views and bottom bars also gain 68 units at the bottom, and the
        // sprite mask grows by half the margin minus those 68 units.
        if (UIManager.Instance.ResoultionMargin > 0f)
        {
            UIManager.Instance.CheckIphoneXTransform(m_characterToggleRect, true);
            UIManager.Instance.CheckIphoneXTransform(m_buttonCloseRect, true);
            UIManager.Instance.CheckIphoneXTransform(m_UserTextureImageRect, true);

            m_collectionRect.offsetMax = new Vector2(m_collectionRect.offsetMax.x, m_collectionRect.offsetMax.y - UIManager.Instance.ResoultionMargin / 2f);
            m_friendRect.offsetMax = new Vector2(m_friendRect.offsetMax.x, m_friendRect.offsetMax.y - UIManager.Instance.ResoultionMargin / 2f);
            m_selectRect.offsetMax = new Vector2(m_selectRect.offsetMax.x, m_selectRect.offsetMax.y - UIManager.Instance.ResoultionMargin / 2f);

            float addMargin = Application.platform == RuntimePlatform.IPhonePlayer ? 68f : 0f;
            m_collectionScrollViewRect.offsetMin = new Vector2(m_collectionScrollViewRect.offsetMin.x, m_collectionScrollViewRect.offsetMin.y + addMargin);
            m_friendScrollViewRect.offsetMin = new Vector2(m_friendScrollViewRect.offsetMin.x, m_friendScrollViewRect.offsetMin.y + addMargin);
            m_collectionBottomRect.sizeDelta = new Vector2(m_collectionBottomRect.sizeDelta.x, m_collectionBottomRect.sizeDelta.y + addMargin);
            m_friendBottomRect.sizeDelta = new Vector2(m_friendBottomRect.sizeDelta.x, m_friendBottomRect.sizeDelta.y + addMargin);
            m_friendSpriteMask.size = new Vector2(m_friendSpriteMask.size.x, m_friendSpriteMask.size.y + UIManager.Instance.ResoultionMargin / 2f - addMargin);
        }
    }

    public override void Dispose()
    {

    }

    public override UIType GetUIType()
    {
        return UIType.kUserHome;
    }

    /// <summary>
    /// Builds one list per category from kWallpaper to kFurniture. It fills the lists from the data
    /// storage, restores the saved sort type and sorts each list with it.
    /// </summary>
    private void initDecorationItem()
    {
        m_decorationDict = new Dictionary<DecorationType, List<DecorationData>>();

        for (int i = (int)DecorationType.kWallpaper; i <= (int)DecorationType.kFurniture; i++)
        {
            m_decorationDict.Add((DecorationType)i, new List<DecorationData>());
        }

        foreach (KeyValuePair<int, DecorationData> temp in LogicDataManager.Instance.DecorationDataStorage.DecorationDataDict)
        {
            // A definition whose Type falls outside the wallpaper-to-furniture range has no list
            // here, and the indexer throws.
            m_decorationDict[(DecorationType)temp.Value.Type].Add(temp.Value);
        }

        m_currentSortDecoType = (SortDecoType)PlayerPrefs.GetInt("m_currentDecoSortType", (int)SortDecoType.kCollected);

        foreach (KeyValuePair<DecorationType, List<DecorationData>> dataList in m_decorationDict)
        {
            dataList.Value.Sort(isCompareSortDecoType);
        }
    }

    public override void Open()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Only the own home sends placement changes; a friend's home goes straight back to the main
    /// scene.
    /// </summary>
    public override void Close()
    {
        SoundManager.Instance.PlayFX(SoundType.UIButtonTouched);

        if (m_isMyhome)
            SendChangedDecoList();

        SceneManager.Instance.ChangeScene(SceneType.kMain);
    }

    /// <summary>
    /// Except with DecoInfoComparer keeps each current entry whose (DecoID, Index) pair is absent
    /// from the snapshot. Newly bought items and moved or released items are therefore sent, and
    /// entries that ended where they began are not.
    /// </summary>
    private void SendChangedDecoList()
    {
        List<DecoInfo> changedDecoinfoList = ClientDataManager.Instance.DecoInfoList.Except(m_initDecoList, new DecoInfoComparer()).ToList();

        if (changedDecoinfoList != null && changedDecoinfoList.Count != 0)
            BPNetworkManager.Instance.EquipDecorationItem(changedDecoinfoList);
    }

    /// <summary>
    /// A null FriendInfo selects the player's own home; any other value shows that friend's home.
    /// </summary>
    public void SetUserHome(FriendInfo fInfo)
    {
        m_isMyhome = fInfo == null ? true : false;
        m_collectionPanel.SetActive(m_isMyhome);
        m_friendPanel.SetActive(!m_isMyhome);

        if (m_isMyhome)
        {
            initMyHome();
            m_UserTextureImageRect.gameObject.SetActive(false);
        }
        else
        {
            initFriendsHome(fInfo);
            m_UserTextureImageRect.gameObject.SetActive(true);
        }

        m_buttonOnCharacter.transform.parent.gameObject.SetActive(true == m_isMyhome);
    }

    /// <summary>
    /// Called after a purchase; ChangeDecoTypeByToggle uses the flag to re-sort once and then
    /// clears it.
    /// </summary>
    public void OnSortingEnableByBuyItem()
    {
        m_isBuyItemNow = true;
    }

    #region click
    /// <summary>
    /// A sortType of 0 re-sorts with the current type and leaves the saved preference untouched; a
    /// nonzero value is stored and used.
    /// </summary>
    public void OnClickSortDecorationItem(int sortType = 0)
    {
        SoundManager.Instance.PlayFX(SoundType.UIButtonTouched);

        if (sortType != 0)
        {
            m_currentSortDecoType = (SortDecoType)sortType;
            PlayerPrefs.SetInt("m_currentDecoSortType", sortType);
        }

        foreach (KeyValuePair<DecorationType, List<DecorationData>> dataList in m_decorationDict)
        {
            dataList.Value.Sort(isCompareSortDecoType);
        }

        // Rebuilds the visible category list so it shows the new order, then closes the sort
        // dropdown.
        ChangeDecoTypeByToggle(m_currentToggleType);

        m_toggleSortType.isOn = false;
        OnChangeSortToggle(false);
    }

    /// <summary>
    /// Rebuilds the friend character rows with the chosen order and collapses the dropdown.
    /// </summary>
    public void OnClickSortFriendCharacter(int sortType)
    {
        m_currentCharacterSortType = (CharacterSortType)sortType;

        updateCharacterDataList();

        m_toggleFriendCharacterType.isOn = false;
        OnChangeCharacterSort(false);
    }
    #endregion click

    #region init
    /// <summary>
    /// Builds the own-home grids, the occupancy dictionary and the snapshot from the player's
    /// decoration list. It then hides the character and opens the wallpaper category.
    /// </summary>
    private void initMyHome()
    {
        m_placedDecoIndexDict = new Dictionary<DecorationType, List<int>>();
        m_furnitureGridCellList = new List<Image>();
        m_rugGridCellList = new List<Image>();
        m_wallDecorationGridCellList = new List<Image>();

        // Runs 80 times: the furniture and rug grids take cells 0 to 59 (3 rows of 20), and the
        // wall decoration grid takes all 80 (4 rows).
        for (int i = 0; i < 60 + 20; i++)
        {
            if (i < 60)
            {
                m_furnitureGridCellList.Add(transform.Find(string.Format("SelectPanel/FurnitureGrid/CellRound ({0})/CellImage", i)).GetComponent<Image>());
                m_rugGridCellList.Add(transform.Find(string.Format("SelectPanel/RugGrid/CellRound ({0})/CellImage", i)).GetComponent<Image>());
            }
            m_wallDecorationGridCellList.Add(transform.Find(string.Format("SelectPanel/WallDecorationGrid/CellRound ({0})/CellImage", i)).GetComponent<Image>());
        }

        m_uiDecorationItemList = new List<UIDecorationItem>();

        initDecorationItem();
        m_decorationManager.InitDecorationRoom(ClientDataManager.Instance.DecoInfoList);

        (UIManager.Instance.GetUI(UIType.kCurrency) as UICurrency).SetPanelInfo(UICurrency.alignType.kDouble);

        m_initDecoList = new List<DecoInfo>();

        // Only rug, wall decoration and furniture get an occupancy list. The lookups in
        // addPlaceItemList, removePlaceItemList and CheckPlaceAble therefore depend on the
        // wallpaper and flooring guards.
        for (int i = (int)DecorationType.kRug; i <= (int)DecorationType.kFurniture; i++)
        {
            m_placedDecoIndexDict.Add((DecorationType)i, new List<int>());
        }

        foreach (DecoInfo decoInfo in ClientDataManager.Instance.DecoInfoList)
        {
            if (decoInfo.Index >= 0)
            {
                // The indexer throws if the player owns a DecoID that has no definition.
                DecorationData dData = LogicDataManager.Instance.DecorationDataStorage.DecorationDataDict[decoInfo.DecoID];

                if (dData.Type == (int)DecorationType.kWallpaper || dData.Type == (int)DecorationType.kFlooring)
                    continue;

                List<int> placedIndex = m_placedDecoIndexDict[(DecorationType)dData.Type];

                for (int h = 0; h < dData.Height; h++)
                {
                    for (int w = 0; w < dData.Width; w++)
                    {
                        // Marks each footprint cell: for a 3-wide, 2-high item at index 9 the
                        // cells are 9, 10, 11, 29, 30 and 31.
                        placedIndex.Add(20 * h + decoInfo.Index + w);
                    }
                }
            }

            // A fresh object is stored so later edits to the live entry's Index do not alter the
            // snapshot.
            DecoInfo originDecoInfo = new DecoInfo();
            originDecoInfo.Index = decoInfo.Index;
            originDecoInfo.DecoID = decoInfo.DecoID;
            m_initDecoList.Add(originDecoInfo);
        }

        OnChangeCharacterToggle(false);

        m_ToggleWallpaper.OnChangedToggle(true);
    }

    /// <summary>
    /// Fills the friend view from FriendInfo: the character list, the profile texture, stage level,
    /// star score, name, the current character's model and the friend's room. Missing local data
    /// for any character or decoration stops setup through showNeedUpdate.
    /// </summary>
    private void initFriendsHome(FriendInfo fInfo)
    {
        m_chracterList = new List<CharacterData>();
        m_uiCharacterDataList = new List<UICharacterData>();

        CharacterInfo cInfo = fInfo.CharacterInfos.Find(x => x.UID == fInfo.CurrentCharacter);

        // For the "NPC" friend the list holds every character data entry of the same type as the
        // current character, skipping data keys 3081 to 3086.
        if (fInfo.UID.Equals("NPC"))
        {
            CharacterData temp = LogicDataManager.Instance.CharacterDataStorage.GetCharacterData(cInfo.DataID);

            foreach (KeyValuePair<int, CharacterData> cData in LogicDataManager.Instance.CharacterDataStorage.CharacterDataDict)
            {
                if (cData.Value.type == temp.type)
                {
                    if (3081 <= cData.Key && cData.Key <= 3086)
                        continue;
                    m_chracterList.Add(cData.Value);
                }
            }

            m_userTexture.texture = SpriteManager.Instance.GetNPCProfileTexture(fInfo.CurrentCharacter);
        }
        else
        {
            for (int i = 0; i < fInfo.CharacterInfos.Count; i++)
            {
                CharacterData cData = LogicDataManager.Instance.CharacterDataStorage.GetCharacterData(fInfo.CharacterInfos[i].DataID);

                if (cData == null)
                {
                    showNeedUpdate();
                    return;
                }

                // Duplicate character data from several owned copies is listed once.
                if (!m_chracterList.Contains(cData))
                    m_chracterList.Add(cData);
            }

            m_userTexture.texture = SPASSNSManager.Instance.GetFriendTexture(fInfo.PlatformUID);
        }

        m_textStageLevel.text = string.Format("Lv.{0}", fInfo.LastClearStage);
        m_textStarScore.text = string.Format("{0}", fInfo.StarScore);

        m_textFriendName.text = ClientDataManager.Instance.GetFriendName(fInfo);

        // Appearance
        CharacterInfo characterInfo = fInfo.CharacterInfos.Find(x => x.UID == fInfo.CurrentCharacter);
        GameObject currentCharPrefab = SpriteManager.Instance.GetCharacterPrefab(characterInfo.DataID);
        if (null != characterInfo && m_decorationManager != null)
        {
            currentCharPrefab.transform.SetParent(m_decorationManager.CharacterTransform, false);

            var data = LogicDataManager.Instance.CharacterDataStorage.GetCharacterData(characterInfo.DataID);

            if (data != null)
            {
                // Characters of type 7 or 8 are drawn at half the original X and Y scale.
                if (data.type == 7 || data.type == 8)
                {
                    m_decorationManager.CharacterTransform.localScale = new Vector3(
                        m_originalCharacterScale.x * 0.5f,
                        m_originalCharacterScale.y * 0.5f,
                        1f
                        );
                }
            }
        }

        // Decoration
        if (fInfo.DecoInfos != null)
        {
            DecorationData dData = null;

            // Every DecoID is checked before the room is built, so a single unknown decoration
            // leaves the room unbuilt and asks for an update.
            foreach (DecoInfo decoInfo in fInfo.DecoInfos)
            {
                dData = null;
                if (!LogicDataManager.Instance.DecorationDataStorage.DecorationDataDict.TryGetValue(decoInfo.DecoID, out dData))
                {
                    showNeedUpdate();
                    return;
                }
            }

            m_decorationManager.InitDecorationRoom(fInfo.DecoInfos);
        }

        //open defualt character list
        updateCharacterDataList();
    }

    /// <summary>
    /// Shows a blocking background and an error popup whose only action closes the home view.
    /// </summary>
    private void showNeedUpdate()
    {
        m_updateDisableBack.SetActive(true);
        UIManager.Instance.OpenErrorMessage(
            LogicDataManager.Instance.StringBagStorage.GetString("common.stage.bonus.notice"),
            LogicDataManager.Instance.StringBagStorage.GetString("error.message.update.02"),
            string.Empty,
            () => { Close(); });
    }
    #endregion init

    /// <summary>
    /// Cancels any open placement, scrolls the list to the top and rebuilds it for the chosen
    /// category. If a purchase happened since the last switch, every category is re-sorted first.
    /// </summary>
    public void ChangeDecoTypeByToggle(DecorationType dType)
    {
        if (m_isBuyItemNow)
        {
            m_isBuyItemNow = false;

            foreach (KeyValuePair<DecorationType, List<DecorationData>> dataList in m_decorationDict)
            {
                dataList.Value.Sort(isCompareSortDecoType);
            }
        }

        CancelOpenCurrentItemMove();
        m_currentToggleType = dType;
        m_decoItemScrollRect.verticalNormalizedPosition = 1.0f;
        setDecorationItem(dType);
    }

    /// <summary>
    /// The placement pack being active is the sign that a placement is open; cancelling through
    /// OnClickCancel also undoes a wallpaper or flooring preview.
    /// </summary>
    public void CancelOpenCurrentItemMove()
    {
        if (m_currentPlaceItemPackRect.gameObject.activeSelf)
            OnClickCancel();
    }

    /// <summary>
    /// Reuses pooled list items: it hides them all, then initializes them in order for the
    /// category's data and creates a new item only when the pool runs short.
    /// </summary>
    private void setDecorationItem(DecorationType dType)
    {
        for (int i = 0; i < m_uiDecorationItemList.Count; i++)
        {
            m_uiDecorationItemList[i].gameObject.SetActive(false);
        }

        m_currenItemCount = 0;
        foreach (DecorationData decoData in m_decorationDict[dType])
        {
            if (m_uiDecorationItemList.Count <= m_currenItemCount)
            {
                createUiDecoItem();
            }

            DecorationCurrentStatType stateType;
            // Finds the player's entry by looking up each entry's definition and comparing it by
            // reference with decoData; null means the item is not owned.
            DecoInfo tempInfo = ClientDataManager.Instance.DecoInfoList.Find(x => LogicDataManager.Instance.DecorationDataStorage.DecorationDataDict[x.DecoID] == decoData);

            if (tempInfo == null)
            {
                // Not owned: buyable once the star score reaches UnlockStar (for UnlockStar 30, a
                // score of 30 is enough), otherwise locked.
                if (ClientDataManager.Instance.StarScore.Value >= decoData.UnlockStar)
                {
                    stateType = DecorationCurrentStatType.kBuyAble;
                }
                else
                {
                    stateType = DecorationCurrentStatType.kLock;
                }
            }
            else
            {
                // Owned: an Index of 0 or more means it is in the room, and a negative Index means
                // it is only collected.
                if (tempInfo.Index >= 0)
                {
                    stateType = DecorationCurrentStatType.kPlaced;
                }
                else
                {
                    stateType = DecorationCurrentStatType.kCollected;
                }
            }

            m_uiDecorationItemList[m_currenItemCount].Initialize(
                decoData,
                m_decorationManager.DecorationBox.GetDecorationSprite(decoData.SpriteID, (DecorationType)decoData.Type),
                stateType);

            m_uiDecorationItemList[m_currenItemCount].gameObject.SetActive(true);
            m_currenItemCount++;
        }
    }

    /// <summary>
    /// Instantiates one list item prefab under the scroll content and adds it to the pool.
    /// </summary>
    private void createUiDecoItem()
    {
        GameObject go = UnityEngine.Object.Instantiate(ResourceManager.Instance.Load<GameObject>(m_kDecorationItemPath)) as GameObject;
        go.transform.SetParent(m_decoItemsContentTransform, false);
        go.transform.localScale = Vector3.one;

        UIDecorationItem item = go.GetComponent<UIDecorationItem>();

        m_uiDecorationItemList.Add(item);
    }

    /// <summary>
    /// Entry point from a list item. In preview mode the place button is hidden and
    /// checkButtonLayout does nothing, so the item can only be looked at and cancelled.
    /// </summary>
    public void PlacedDecorationItem(DecorationData dData, UIDecorationItem clickedItem, bool isPreview = false)
    {
        m_isPreview = isPreview;
        m_currentUIDecorationItem = clickedItem;
        m_currentPlaceDecorationData = dData;
        m_placeButtonGo.SetActive(!isPreview);

        activePlaceDecorationItem();
    }

    /// <summary>
    /// Passes a null sprite and index 0, which the all-release action uses to restore the default
    /// wallpaper and flooring.
    /// </summary>
    public void PlacedDefalutDecoration(DecorationType dType)
    {
        m_decorationManager.PlaceDecorationItems(dType, null, 0);
    }

    /// <summary>
    /// Adds the footprint cells of a placed grid item to its category's occupancy list; wallpaper
    /// and flooring are ignored.
    /// </summary>
    public void addPlaceItemList(DecoInfo dInfo)
    {
        DecorationData dData = LogicDataManager.Instance.DecorationDataStorage.DecorationDataDict[dInfo.DecoID];

        if(dData.Type == (int)DecorationType.kWallpaper || dData.Type == (int)DecorationType.kFlooring)
            return;

        List<int> placedIndex = m_placedDecoIndexDict[(DecorationType)dData.Type];

        for (int h = 0; h < dData.Height; h++)
        {
            for (int w = 0; w < dData.Width; w++)
            {
                placedIndex.Add(20 * h + dInfo.Index + w);
            }
        }
    }

    /// <summary>
    /// Removes one copy of each footprint cell. List.Remove drops only the first match, so each
    /// cell must have been added once per placement.
    /// </summary>
    private void removePlaceItemList(DecoInfo dInfo)
    {
        DecorationData dData = LogicDataManager.Instance.DecorationDataStorage.DecorationDataDict[dInfo.DecoID];

        if (dData.Type == (int)DecorationType.kWallpaper || dData.Type == (int)DecorationType.kFlooring)
            return;

        List<int> placedIndex = m_placedDecoIndexDict[(DecorationType)dData.Type];

        for (int h = 0; h < dData.Height; h++)
        {
            for (int w = 0; w < dData.Width; w++)
            {
                placedIndex.Remove(20 * h + dInfo.Index + w);
            }
        }
    }

    /// <summary>
    /// Opens the placement pack. Wallpaper and flooring are applied to the room at once at a fixed
    /// spot. Grid items start centred on the top row and get their grid shown and checked.
    /// </summary>
    private void activePlaceDecorationItem()
    {
        // Centres the footprint on the 20 columns: a 4-wide item starts at 10 - 2 = 8 and covers
        // columns 8 to 11, and a 3-wide item starts at 10 - 1 = 9.
        m_currentPlaceitemIndex = 10 - m_currentPlaceDecorationData.Width / 2;
        // Converts 35 reference units to pixels for the current screen height; grid categories
        // overwrite this from the real cell size further down.
        m_sellSizeX = 35.0f * Screen.height / UIManager.kHeightScreen;

        switch ((DecorationType)m_currentPlaceDecorationData.Type)
        {
            case DecorationType.kWallpaper:
                m_wallPaperTranform.gameObject.SetActive(true);
                m_currentPlaceitemIndex = 0;
                m_isPlaceAbleCell = true;
                break;
            case DecorationType.kFlooring:
                m_flooringTransform.gameObject.SetActive(true);
                m_currentPlaceitemIndex = 0;
                m_isPlaceAbleCell = true;
                break;
            case DecorationType.kWallDecoration:
                m_currentTypeGridCellList = m_wallDecorationGridCellList;
                break;
            case DecorationType.kRug:
                m_currentTypeGridCellList = m_rugGridCellList;
                break;
            case DecorationType.kFurniture:
                m_currentTypeGridCellList = m_furnitureGridCellList;
                break;
        }

        // Wallpaper and flooring get no sprite on the pack image; only grid items show their
        // decoration sprite.
        m_currentPlaceItemImage.sprite = m_currentPlaceDecorationData.Type <= (int)DecorationType.kFlooring ? null : m_decorationManager.DecorationBox.GetDecorationSprite(m_currentPlaceDecorationData.SpriteID, (DecorationType)m_currentPlaceDecorationData.Type);
        m_currentPlaceItemImage.SetNativeSize();
        m_currentPlaceItemPackRect.sizeDelta = m_currentPlaceItemImage.rectTransform.sizeDelta;
        m_currentPlaceItemPackRect.gameObject.SetActive(true);

        // Wallpaper and flooring return here, before movePlaceDecorationItem, so CheckPlaceAble
        // never looks up a category that has no occupancy list.
        if (m_currentPlaceDecorationData.Type <= (int)DecorationType.kFlooring)
        {
            m_currentPlaceItemPackRect.sizeDelta = Vector2.zero;
            m_buttonLayoutGroup.padding.left = 0;
            m_buttonLayoutGroup.padding.right = 0;
            //어차피 작은 nativesize이미지를 사용하기 때문에 scale은 초기화 하지 않아도 됨. 

            m_currentPlaceItemPackRect.transform.position = m_currentPlaceDecorationData.Type == (int)DecorationType.kWallpaper ? m_wallPaperTranform.position - new Vector3(0f, 100f, 0f) : m_flooringTransform.position;

            //고정된 위치에 바로 배치 시키고 끝난다.
            m_decorationManager.PlaceDecorationItems((DecorationType)m_currentPlaceDecorationData.Type,
                m_currentPlaceDecorationData.SpriteID,
                -1);

            return;
        }

        // The cell image's parent is the cell itself, so its sizeDelta scaled by Screen.height /
        // kHeightScreen gives the cell size in pixels.
        RectTransform gridRect = m_currentTypeGridCellList[0].transform.parent.GetComponent<RectTransform>();
        m_sellSizeX = gridRect.sizeDelta.x * Screen.height / UIManager.kHeightScreen;
        m_sellSizeY = gridRect.sizeDelta.y * Screen.height / UIManager.kHeightScreen;

        // The cell's grandparent is the whole grid object, which is shown only while placing.
        m_currentTypeGridCellList[m_currentPlaceitemIndex].transform.parent.parent.gameObject.SetActive(true);

        movePlaceDecorationItem();
    }

    /// <summary>
    /// Snaps the pack and its image to the current cell, then re-checks availability and button
    /// padding.
    /// </summary>
    private void movePlaceDecorationItem()
    {
        m_currentPlaceItemPackRect.position = m_currentTypeGridCellList[m_currentPlaceitemIndex].transform.parent.position;
        m_currentPlaceItemImage.transform.position = m_currentTypeGridCellList[m_currentPlaceitemIndex].transform.parent.position;

        CheckPlaceAble();
        checkButtonLayout();
    }

    /// <summary>
    /// Pads the button row so its buttons stay on screen: addMarginWidth is half of the screen
    /// width in reference units beyond 700. Padding grows by twice the overshoot when the combined
    /// anchored x drops below 100 + margin or passes 600 + margin. With no margin and x = 60,
    /// leftDiff is 40 and the left padding is 80.
    /// </summary>
    private void checkButtonLayout()
    {
        if (m_isPreview)
            return;

        float addMarginWidth = ((Screen.width * UIManager.kHeightScreen / Screen.height) - 700.0f) / 2.0f;
        float leftDiff = 100.0f - (m_currentPlaceItemPackRect.anchoredPosition.x + m_buttonLayoutRect.anchoredPosition.x - addMarginWidth);
        float rightDiff = m_currentPlaceItemPackRect.anchoredPosition.x + m_buttonLayoutRect.anchoredPosition.x + 100.0f - (700.0f + addMarginWidth);

        leftDiff = leftDiff > 0.0f ? leftDiff : 0.0f;
        rightDiff = rightDiff > 0.0f ? rightDiff : 0.0f;

        m_buttonLayoutGroup.padding.left = (int)leftDiff * 2;
        m_buttonLayoutGroup.padding.right = (int)rightDiff * 2;

        LayoutRebuilder.MarkLayoutForRebuild(m_buttonLayoutRect);
    }

    /// <summary>
    /// Clears the player's entry for this definition, setting Index to -1. Grid items also lose
    /// their occupied cells and are removed from the room; wallpaper and flooring only get their
    /// Index reset.
    /// </summary>
    public void ReleaseDecorationItem(DecorationData dData)
    {
        DecoInfo tInfo = ClientDataManager.Instance.DecoInfoList.Find(x => LogicDataManager.Instance.DecorationDataStorage.DecorationDataDict[x.DecoID] == dData);
        if(dData.Type > (int)DecorationType.kFlooring)
        {
            removePlaceItemList(tInfo);
            m_decorationManager.ReleaseDecorationItem(dData.SpriteID);
        }

        tInfo.Index = -1;
    }

    /// <summary>
    /// Paints the whole grid white at alpha 0.4. It then tests each footprint cell against the
    /// occupancy list and paints the footprint green if all cells are free, or red at alpha 0.5 if
    /// any is taken.
    /// </summary>
    private void CheckPlaceAble()
    {
        m_isPlaceAbleCell = false;
        int tempIndex = 0;

        //벽지와 바닥은 배치가능으로
        m_isPlaceAbleCell = true;

        Color tempColor;
        List<int> placedIndex = m_placedDecoIndexDict[(DecorationType)m_currentPlaceDecorationData.Type];

        tempColor = Color.white;
        tempColor.a = 0.4f;
        for (int i = 0; i < m_currentTypeGridCellList.Count; i++)
        {
            m_currentTypeGridCellList[i].color = tempColor;
        }

        List<int> checkIndex = new List<int>();

        for (int h = 0; h < m_currentPlaceDecorationData.Height; h++)
        {
            for (int w = 0; w < m_currentPlaceDecorationData.Width; w++)
            {
                // Footprint cells run Width columns to the right and Height rows down in steps of
                // 20, matching addPlaceItemList.
                tempIndex = m_currentPlaceitemIndex + h * 20 + w;

                checkIndex.Add(tempIndex);

                if (m_isPlaceAbleCell == true && placedIndex.Contains(tempIndex))
                {
                    m_isPlaceAbleCell = false;
                }
            }
        }

        for (int i = 0; i < checkIndex.Count; i++)
        {
            tempColor = m_isPlaceAbleCell ? Color.green : Color.red;
            tempColor.a = 0.5f;
            m_currentTypeGridCellList[checkIndex[i]].color = tempColor;
        }
    }
    #endregion view control

    #region place view control
    /// <summary>
    /// Commits the current placement. The entry takes the current index and is drawn in the room,
    /// its cells are marked occupied, the list item shows placed, and the placement panels close.
    /// </summary>
    public void OnClickPlaceDecoItem()
    {
        //데코배치 가능상태가 아니면 리턴
        if (m_isPlaceAbleCell == false)
            return;

        SoundManager.Instance.PlayFX(SoundType.UIHouseItemLocated);

        DecoInfo tInfo = ClientDataManager.Instance.DecoInfoList.Find(x => LogicDataManager.Instance.DecorationDataStorage.DecorationDataDict[x.DecoID] == m_currentPlaceDecorationData);
        tInfo.Index = m_currentPlaceitemIndex;

        // Wallpaper and flooring were already drawn when the preview opened, so here each active
        // list item only gets ReleaseDecoration.
        if (m_currentPlaceDecorationData.Type <= (int)DecorationType.kFlooring)
        {
            for (int i = 0; i < m_currenItemCount; i++)
            {
                m_uiDecorationItemList[i].ReleaseDecoration();
            }
        }
        else
        {
            m_decorationManager.PlaceDecorationItems((DecorationType)m_currentPlaceDecorationData.Type,
                m_currentPlaceDecorationData.SpriteID,
                tInfo.Index);
        }

        //아이템 배치 borad 수정
        addPlaceItemList(tInfo);

        m_currentUIDecorationItem.SetCurrentStateType(DecorationCurrentStatType.kPlaced);
        diableMovePanels();
    }

    /// <summary>
    /// Mirrors the pack image horizontally and moves the pivot to the opposite edge: scale x 1 uses
    /// pivot x 0 and scale x -1 uses pivot x 1, so the flipped image keeps the same box.
    /// </summary>
    public void OnClickReverseDecoItem()
    {
        Vector3 scale = m_currentPlaceItemImage.transform.localScale;
        scale.x *= -1.0f;
        m_currentPlaceItemImage.rectTransform.pivot = new Vector2(scale.x == 1 ? 0 : 1, 0);
        m_currentPlaceItemImage.transform.localScale = scale;
    }

    /// <summary>
    /// Hides all three grids, the wallpaper and flooring areas and the pack. It also resets the
    /// image's flip, so the next placement starts unmirrored.
    /// </summary>
    private void diableMovePanels()
    {
        m_currentPlaceItemImage.rectTransform.pivot = Vector2.zero;
        m_currentPlaceItemImage.transform.localScale = Vector3.one;

        m_furnitureGridCellList[0].transform.parent.parent.gameObject.SetActive(false);
        m_rugGridCellList[0].transform.parent.parent.gameObject.SetActive(false);
        m_wallDecorationGridCellList[0].transform.parent.parent.gameObject.SetActive(false);

        m_flooringTransform.gameObject.SetActive(false);
        m_wallPaperTranform.gameObject.SetActive(false);
        m_currentPlaceItemPackRect.gameObject.SetActive(false);
    }

    public void OnClickCancel()
    {
        SoundManager.Instance.PlayFX(SoundType.UIHouseItemDeselected);

        diableMovePanels();

        //벽지 바닥 초기화
        if (m_currentPlaceDecorationData.Type <= (int)DecorationType.kFlooring)
        {
            m_decorationManager.CancelPalceDecoitem((DecorationType)m_currentPlaceDecorationData.Type);
        }
    }
    #endregion place view control

    #region place move event
    /// <summary>
    /// Records the drag origin and resets the fallback offsets to zero, so a first out-of-bounds
    /// move leaves the item where it started.
    /// </summary>
    public void OnBeginDrag(BaseEventData inputData)
    {
        if (m_currentPlaceDecorationData.Type <= (int)DecorationType.kFlooring)
            return;

        m_movingPlaceItemIndex = m_currentPlaceitemIndex;
        m_preDeltaX = 0;
        m_preDeltaY = 0;
    }

    /// <summary>
    /// Converts the pointer offset from the press point into whole-cell steps by truncating
    /// division. An axis step that would push the footprint off the grid falls back to the last
    /// accepted step on that axis. The move is applied and re-checked only if the index stays
    /// inside the cell list.
    /// </summary>
    public void OnDrag(BaseEventData inputData)
    {
        if (m_currentPlaceDecorationData.Type <= (int)DecorationType.kFlooring)
            return;

        PointerEventData eventData = inputData as PointerEventData;
        Vector3 moveVector = eventData.position - eventData.pressPosition;

        int deltaX = (int)(moveVector.x / m_sellSizeX);
        int deltaY = (int)(moveVector.y / m_sellSizeY);

        // Wall decorations may use 4 rows here and every other grid type 3.
        int height = m_currentPlaceDecorationData.Type == (int)DecorationType.kWallDecoration ? 4 : 3;

        // The first row would go above row 0.
        if( (deltaY * 20 + m_movingPlaceItemIndex) < 0)
        {
            deltaY = m_preDeltaY;
        }

        // The footprint's last row would go past the bottom; for a 2-high furniture item starting
        // at row 1 with deltaY 1, (1 + 1 + 1) * 20 = 60 is at least 60, so the move is refused.
        if ((m_currentPlaceDecorationData.Height - 1) * 20 + deltaY * 20 + m_movingPlaceItemIndex >= 20 * height)
        {
            deltaY = m_preDeltaY;
        }

        // The first column would move left of column 0.
        if (m_movingPlaceItemIndex % 20 + deltaX < 0)
        {
            deltaX = m_preDeltaX;
        }

        // The last column would pass column 19: starting at index 8 with width 4 and deltaX 9, 3 +
        // 17 = 20, so the previous deltaX is kept.
        if (m_currentPlaceDecorationData.Width - 1 + (m_movingPlaceItemIndex % 20 + deltaX) >= 20)
        {
            deltaX = m_preDeltaX;
        }

        m_preDeltaX = deltaX;
        m_preDeltaY = deltaY;

        m_currentPlaceitemIndex = m_movingPlaceItemIndex + deltaX + deltaY * 20;

        if (m_currentPlaceitemIndex < 0 || m_currentPlaceitemIndex >= m_currentTypeGridCellList.Count)
            return;

        movePlaceDecorationItem();
        CheckPlaceAble();
    }
    #endregion place move event
    #region click
    /// <summary>
    /// Asks for confirmation, then releases every entry with an Index other than -1 that has a
    /// definition. It then restores the default wallpaper and flooring and rebuilds the current
    /// list.
    /// </summary>
    public void OnClickAllRelease()
    {
        SoundManager.Instance.PlayFX(SoundType.UIButtonTouched);

        CancelOpenCurrentItemMove();

        UIMessagePopUp popUp = UIManager.Instance.Open(UIType.kMessagePopUp) as UIMessagePopUp;

        popUp.SetMassegePopUp(
            BPMessageType.kOkAndCancel,
            LogicDataManager.Instance.StringBagStorage.GetString("character.ui.allrelease"),
            LogicDataManager.Instance.StringBagStorage.GetString("character.ui.allrelease.message"),
            LogicDataManager.Instance.StringBagStorage.GetString("common.ui.ok"),
            LogicDataManager.Instance.StringBagStorage.GetString("character.ui.combine.cancel"),
            string.Empty,
            true,
            () =>
            {
                for (int i = 0; i < ClientDataManager.Instance.DecoInfoList.Count; i++)
                {
                    if (ClientDataManager.Instance.DecoInfoList[i].Index != -1)
                    {
                        DecorationData dData;
                        LogicDataManager.Instance.DecorationDataStorage.DecorationDataDict.TryGetValue(ClientDataManager.Instance.DecoInfoList[i].DecoID, out dData);
                        if (dData != null)
                            ReleaseDecorationItem(dData);
                    }
                }

                PlacedDefalutDecoration(DecorationType.kWallpaper);
                PlacedDefalutDecoration(DecorationType.kFlooring);
                setDecorationItem(m_currentToggleType);
            },
            null,
            null,
            MessageXButtonType.kCancel,
            false);
    }
    #endregion click

    #region sort button control
    /// <summary>
    /// Shows or hides the decoration sort dropdown and, when opening it, ticks only the mark for
    /// the current sort type.
    /// </summary>
    public void OnChangeSortToggle(bool isOn)
    {
        CancelOpenCurrentItemMove();

        m_sortArrowGo.SetActive(!isOn);
        m_sortGroupGo.SetActive(isOn);

        if (isOn)
        {
            SoundManager.Instance.PlayFX(SoundType.UIButtonTouched);
            for (int i = 0; i < m_sortCheckGos.Length; i++)
            {
                m_sortCheckGos[i].SetActive(false);
            }
            m_sortCheckGos[(int)m_currentSortDecoType - 1].SetActive(true);
        }
    }

    /// <summary>
    /// When opening, the tick index is the character sort type's value minus 2, so every sort type
    /// used here must have a value of at least 2.
    /// </summary>
    public void OnChangeCharacterSort(bool isOn)
    {
        m_sortFriendArrowGo.SetActive(!isOn);
        m_sortFriendGroupGo.SetActive(isOn);

        if (isOn)
        {
            SoundManager.Instance.PlayFX(SoundType.UIButtonTouched);
            for (int i = 0; i < m_sortFriendCheckGos.Length; i++)
            {
                m_sortFriendCheckGos[i].SetActive(false);
            }
            m_sortFriendCheckGos[(int)m_currentCharacterSortType-2].SetActive(true);
        }
    }

    /// <summary>
    /// Comparator for the decoration lists. Collected order puts owned items first and then orders
    /// by DecoID ascending. Character order sorts by CharacterType ascending and then DecoID. Each
    /// call also writes the matching sort label.
    /// </summary>
    private int isCompareSortDecoType(DecorationData dataA, DecorationData dataB)
    {
        switch (m_currentSortDecoType)
        {
            case SortDecoType.kCollected:
                m_textCurrentSortType.text = m_textSortColleted.GetComponent<StringBagElement>().GetString();
                bool isExistDecoA = null != ClientDataManager.Instance.DecoInfoList.Find(x => x.DecoID == dataA.DecoID);
                bool isExistDecoB = null != ClientDataManager.Instance.DecoInfoList.Find(x => x.DecoID == dataB.DecoID);

                if (isExistDecoA && !isExistDecoB)
                    return -1;
                if (!isExistDecoA && isExistDecoB)
                    return 1;
                if (isExistDecoA && isExistDecoB)
                {
                    return dataA.DecoID >= dataB.DecoID ? 1 : -1;
                }
                return dataA.DecoID >= dataB.DecoID ? 1 : -1;
            case SortDecoType.kCharacter:
                m_textCurrentSortType.text = m_textCharacterType.GetComponent<StringBagElement>().GetString();
                if (dataA.CharacterType > dataB.CharacterType)
                    return 1;
                if (dataA.CharacterType < dataB.CharacterType)
                    return -1;
                return dataA.DecoID >= dataB.DecoID ? 1 : -1;
            default:
                return 1;
        }
    }
    #endregion sort button control

    #region friend view control
    /// <summary>
    /// Sorts the friend's characters and packs them into rows of three for the scroll list, then
    /// resets the scroll to the start and refreshes it.
    /// </summary>
    private void updateCharacterDataList()
    {
        m_uiCharacterList.gameObject.SetActive(false);

        if (m_uiCharacterDataList.Count != 0)
        {
            m_uiCharacterDataList.Clear();
        }

        m_chracterList.Sort(isCompareSortCharacterType);

        //driven정렬 text
        m_textCurrentFriendSortToggle.text = m_currentCharacterSortType == CharacterSortType.kGrade ? m_textFriendSortGrade.GetComponent<StringBagElement>().GetString() : m_textFriendSortType.GetComponent<StringBagElement>().GetString();

        // Rounds up so a partial row is kept: 7 characters give 3 rows, namely [0,1,2], [3,4,5]
        // and [6,null,null].
        int step = m_chracterList.Count % 3 == 0 ? m_chracterList.Count / 3 : (m_chracterList.Count / 3) + 1;

        int tIndex = 0;

        for (int i = 0; i < step; i++)
        {
            List<CharacterData> cList = new List<CharacterData>();

            for (int temp = 0; temp < 3; temp++)
            {
                tIndex = i * 3 + temp;
                if (tIndex < m_chracterList.Count)
                {
                    cList.Add(m_chracterList[tIndex]);
                }
                else
                {
                    cList.Add(null);
                }
            }
            m_uiCharacterDataList.Add(new UICharacterData(cList, false, isFriend: true));
        }

        m_uiCharacterList.SetScrollMove(0);
        m_uiCharacterList.SetScrollListData(m_uiCharacterDataList);
        m_uiCharacterList.UpdateCurrentMoved();
        m_uiCharacterList.RefreshFucnction();
        m_uiCharacterList.gameObject.SetActive(true);
    }

    /// <summary>
    /// Grade order puts higher grades first; type order puts lower types first. Both break ties
    /// with the larger ID first.
    /// </summary>
    private int isCompareSortCharacterType(CharacterData dataA, CharacterData dataB)
    {
        switch (m_currentCharacterSortType)
        {
            case CharacterSortType.kGrade:
                if (dataA.grade > dataB.grade)
                    return -1;
                if (dataA.grade < dataB.grade)
                    return 1;
                return dataA.ID <= dataB.ID ? 1 : -1;
            case CharacterSortType.kType:
                if (dataA.type > dataB.type)
                    return 1;
                if (dataA.type < dataB.type)
                    return -1;
                return dataA.ID <= dataB.ID ? 1 : -1;
            default:
                return 1;
        }
    }

    public void OnClickCharacterToggle(bool isOn)
    {
        SoundManager.Instance.PlayFX(SoundType.UIButtonTouched);
        OnChangeCharacterToggle(isOn);
    }

    /// <summary>
    /// Turning on places the player's current character model in the room, at half scale for types
    /// 7 and 8; turning off destroys the spawned model. The two buttons always show the opposite
    /// states.
    /// </summary>
    public void OnChangeCharacterToggle(bool isOn)
    {
        if (isOn)
        {
            CancelOpenCurrentItemMove();

            m_characterGo = SpriteManager.Instance.GetCharacterPrefab(ClientDataManager.Instance.CurrentCharacter.m_id);
            if (m_characterGo != null && m_decorationManager != null)
            {
                m_characterGo.transform.SetParent(m_decorationManager.CharacterTransform, false);

                var data = LogicDataManager.Instance.CharacterDataStorage.GetCharacterData(ClientDataManager.Instance.CurrentCharacter.m_id);

                if (data != null)
                {
                    if (data.type == 7 || data.type == 8)
                    {
                        m_decorationManager.CharacterTransform.localScale = new Vector3(
                            m_originalCharacterScale.x * 0.5f,
                            m_originalCharacterScale.y * 0.5f,
                            1f
                            );
                    }
                }
            }
        }
        else
        {
            Destroy(m_characterGo);
        }

        m_buttonOffCharacter.SetActive(!isOn);
        m_buttonOnCharacter.SetActive(isOn);
    }
    #endregion friend view control

    #region comparer
    /// <summary>
    /// Treats two entries as equal when both DecoID and Index match; used by SendChangedDecoList to
    /// find changed placements.
    /// </summary>
    public class DecoInfoComparer : IEqualityComparer<DecoInfo>
    {
        public bool Equals(DecoInfo x, DecoInfo y)
        {
            // Check whether the compared objects reference the same data.
            if (object.ReferenceEquals(x, y)) return true;

            // Check whether any of the compared objects is null. 
            if (x == null || y == null)
                return false;

            return x.DecoID.Equals(y.DecoID) && x.Index.Equals(y.Index);
        }

        /// <summary>
        /// Combines the same two fields that Equals compares, so entries that are equal always get
        /// equal hashes.
        /// </summary>
        public int GetHashCode(DecoInfo obj)
        {
            int hashDeco = obj.DecoID.GetHashCode();
            int hashIndex = obj.Index.GetHashCode();

            return hashDeco ^ hashIndex;
        }
    }
    #endregion comparer
}
