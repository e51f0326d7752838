using UnityEngine;

/// <summary>
/// Root of the GAME scene: builds the restaurant of GameExtern.Instance.AreaItem (its item ids
/// carry the area number) and keeps it as m_ObjShop and as its typed field. It also flies the
/// appetizers guests and the master give to the shop's free appetizer spot.
/// </summary>
public class ThemeManager : MonoBehaviour
{
	private static ThemeManager _instance = null;

	public static ThemeManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = FindObjectOfType(typeof(ThemeManager)) as ThemeManager;
			return _instance;
		}
	}

	public GameObject m_ObjShop;

	public CoffeeShop m_CoffeeShop;
	public PastaShop m_PastaShop;
	public GrillShop m_GrillShop;
	public SushiShop m_SushiShop;
	public DonutShop m_DonutShop;
	public ChineseShop m_ChineseShop;
	public CurryShop m_CurryShop;
	public MexicanShop m_MexicanShop;
	public RamenShop m_RamenShop;
	public KoreanShop m_KoreanShop;
	public BurgerShop m_BurgerShop;
	public SpanishShop m_SpanishShop;
	public SeaFoodShop m_SeaFoodShop;
	public VietnamShop m_VietnamShop;
	public BakeryShop m_BakeryShop;
	public PizzaShop m_PizzaShop;
	public PanCakeShop m_PanCakeShop;
	public BarbecueShop m_BarbecueShop;
	public DessertShop m_DessertShop;
	public JapanishFoodTruck m_JanpanishFoodTruck;

	Vector3 m_BezierEndPos;

	void OnDestroy()
	{
		_instance = null;
	}

	// Start, not Awake: the scene's "UI Root" and camera must exist before the shop loads.
	void Start()
	{
		_instance = this;

		AreaItems area = GameExtern.Instance.AreaItem;
		m_ObjShop = new GameObject(area.ToString());

		switch (area)
		{
		case AreaItems.A_0001: m_CoffeeShop = m_ObjShop.AddComponent<CoffeeShop>(); m_CoffeeShop.InitCoffeeShop(); break;
		case AreaItems.A_0002: m_PastaShop = m_ObjShop.AddComponent<PastaShop>(); m_PastaShop.InitPastaShop(); break;
		case AreaItems.A_0003: m_GrillShop = m_ObjShop.AddComponent<GrillShop>(); m_GrillShop.InitGrillShop(); break;
		case AreaItems.A_0004: m_SushiShop = m_ObjShop.AddComponent<SushiShop>(); m_SushiShop.InitSushiShop(); break;
		case AreaItems.A_0005: m_DonutShop = m_ObjShop.AddComponent<DonutShop>(); m_DonutShop.InitDonutShop(); break;
		case AreaItems.A_0006: m_ChineseShop = m_ObjShop.AddComponent<ChineseShop>(); m_ChineseShop.InitChineseShop(); break;
		case AreaItems.A_0007: m_CurryShop = m_ObjShop.AddComponent<CurryShop>(); m_CurryShop.InitCurryShop(); break;
		case AreaItems.A_0008: m_MexicanShop = m_ObjShop.AddComponent<MexicanShop>(); m_MexicanShop.InitMexicanShop(); break;
		case AreaItems.A_0009: m_RamenShop = m_ObjShop.AddComponent<RamenShop>(); m_RamenShop.InitRamenShop(); break;
		case AreaItems.A_0010: m_KoreanShop = m_ObjShop.AddComponent<KoreanShop>(); m_KoreanShop.InitKoreanShop(); break;
		case AreaItems.A_0011: m_ObjShop.AddComponent<IcecreamShop>().InitIcecreamShop(); break;
		case AreaItems.A_0012: m_BurgerShop = m_ObjShop.AddComponent<BurgerShop>(); m_BurgerShop.InitBurgerShop(); break;
		case AreaItems.A_0013: m_SpanishShop = m_ObjShop.AddComponent<SpanishShop>(); m_SpanishShop.InitSpanishShop(); break;
		case AreaItems.A_0014: m_SeaFoodShop = m_ObjShop.AddComponent<SeaFoodShop>(); m_SeaFoodShop.InitSeaFoodShop(); break;
		case AreaItems.A_0015: m_VietnamShop = m_ObjShop.AddComponent<VietnamShop>(); m_VietnamShop.InitVietnamShop(); break;
		case AreaItems.A_0016: m_BakeryShop = m_ObjShop.AddComponent<BakeryShop>(); m_BakeryShop.InitBakeryShop(); break;
		case AreaItems.A_0017: m_PizzaShop = m_ObjShop.AddComponent<PizzaShop>(); m_PizzaShop.InitPizzaShop(); break;
		case AreaItems.A_0018: m_PanCakeShop = m_ObjShop.AddComponent<PanCakeShop>(); m_PanCakeShop.InitPanCakeShop(); break;
		case AreaItems.A_0019: m_BarbecueShop = m_ObjShop.AddComponent<BarbecueShop>(); m_BarbecueShop.InitBarbecueShop(); break;
		case AreaItems.A_0020: m_DessertShop = m_ObjShop.AddComponent<DessertShop>(); m_DessertShop.InitDessertShop(); break;
		case AreaItems.A_0021: m_JanpanishFoodTruck = m_ObjShop.AddComponent<JapanishFoodTruck>(); m_JanpanishFoodTruck.InitJapanishFoodTruck(); break;
		}
	}

	/// <summary>
	/// Each shop's SetAddAppetizerPos tells where the next appetizer goes.
	/// </summary>
	public void SetBezierEndPos(Vector3 pos)
	{
		m_BezierEndPos = pos;
	}

	/// <summary>
	/// An appetizer flies from a guest (or the master) to the shop's free appetizer spot, where the
	/// shop then sets a real appetizer bowl (AddAppetizer does nothing when the spots are full).
	/// The flight only needs the start point; chair_id and master don't change it.
	/// </summary>
	public void CreateAppetizerEffect(Vector3 pos, int chair_id, bool master)
	{
		m_ObjShop.SendMessage("SetAddAppetizerPos");

		GameObject obj = Instantiate(MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM")) as GameObject;
		MyAssetBundle.ChangeShader(obj);
		// Not "B_ITEM": nothing may pick the flying copy up.
		obj.name = "AppetizerEffect";
		obj.transform.position = pos;

		Vector2 start = new Vector2(pos.x, pos.y);
		Vector2 end = new Vector2(m_BezierEndPos.x, m_BezierEndPos.y);
		Vector2 pivot = new Vector2((start.x + end.x) / 2, Mathf.Max(start.y, end.y) + 200.0f);

		Bezier bezier = new GameObject("Bezier").AddComponent<Bezier>();
		bezier.InitBezier(gameObject, obj, start, pivot, end, 0.02f, true);
	}

	void DoneBezierCurve(GameObject obj)
	{
		m_ObjShop.SendMessage("AddAppetizer");
	}

	void DestroyBezier()
	{
		// The appetizer was set down on arrival; the flying copy goes with the curve.
	}
}
