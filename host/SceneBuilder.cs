// Builds in code what Unity would load from the two scene files: the splash (scene 0) and the game (scene 1), wired as a scene would be.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Start calls BuildSplash directly. BuildGame runs through the engine's scene loader when level 1
/// loads.
/// </summary>
public class SceneBuilder
{
	/// <summary>
	/// Field discovery and filling stop at classes outside this assembly.
	/// </summary>
	static readonly Assembly Game = typeof(GameManager).Assembly;

	// What a scene gives a field (Owner.field) or a component's own object (Owner). Words:
	// ^ template (kept under the inactive "Templates" root, so it never runs itself), ! starts inactive, @f placed under the
	// owner's field f, #t tag, =T the scene's T, - left empty, Name:Comp a child Name carrying Comp, Comp a component.
	static readonly Dictionary<string, string> Spec = new Dictionary<string, string> {
		{ "DuelsScreenController.duelItemTemplate", "^ DuelItem" },
		{ "FolloweeListScreenController.followeeObj", "^ FollowPosition ProfileRing" },
		{ "FollowerListScreenController.followerObj", "^ FollowPosition ProfileRing" },
		{ "LeaderboardsScreenController.leaderboardObj", "^ LeaderboardsPosition" },
		{ "MatchScreenController.card", "^ #CardTag Animator" },
		{ "NotificationBarController.notificationTemplate", "^ NotificationItem Animator" },
		{ "PackBaseScreenController.packDisplayController", "^" },
		{ "PackScreenController.packPrototype", "^ PackDisplayController" },
		{ "PlayerAchievementsScreenController.achievementTemplate", "^ PlayerAchievementItem" },
		{ "PurchaseFirstPackController.packDisplay", "^" },
		{ "TagFilterOverlay.tagObject", "^ TagObject Text" },
		{ "TagFilterOverlay.separatorObject", "^" },
		{ "ServerSettingsScreenController.languageButtonTemplate", "^ LanguageButton" },
		{ "CardController.MatchCtrl", "-" },
		{ "CardController.BackgroundMatchCtrl", "-" },
		{ "CardController.TopBarCtrl", "-" },
		{ "DuelsScreenController.noActiveGamesButton", "@container #EmptyListButton !" },
		{ "DuelsScreenController.noFinishedGamesButton", "@container #EmptyListButton !" },
		{ "DuelsScreenController.noFriendsButton", "@container #EmptyListButton !" },
		{ "DuelsScreenController.newDuelButton", "@bottomButtons" },
		{ "DuelsScreenController.inviteFriendsButton", "@bottomButtons" },
		{ "DuelsScreenController.findPlayerButton", "@bottomButtons" },
		{ "DuelsScreenController.container", "CanvasGroup" },
		{ "ShareImageBuilderOverlay.topBarController", "@winShare" },
		{ "PlayerAchievementsScreenController.achievementsContainer", "CanvasGroup" },
		{ "PackBaseScreenController.containerList", "Animation" },
		{ "PlayerProfileScreenController.bestPacksContainer", "Pack1:PackDisplayController Pack2:PackDisplayController Pack3:PackDisplayController" },
		{ "PurchasePackTutorialController.purchasePackScreen", "PurchaseFirstPackController" },
		{ "TopBarController.bolt", "Animator" },
		{ "RewardPlayerTitleScreen.image", "Animator" },
		{ "ProfileBarController.btnBack", "Button:Button" },
		{ "ProfileBarController.btnOverlayClose", "Button:Button" },
		{ "ProfileBarController.btnScreenClose", "Button:Button" },
		{ "NotificationBarController.closeNotificationsButton", "! #CloseButton Animator" },
		{ "GameManager.debugPanel", "=DebugPanel" },
		{ "StatsLineEntry", "Number:Text" },
		{ "ChallengeScreenController", "Animator" },
		{ "TopBarController", "Animator" },
		{ "ScreenshotFlash", "Image" },
	};

	readonly GameHost host;
	/// <summary>
	/// primary holds the components that BuildGame and AddViews add. Get looks types up here, and
	/// Fill reuses these components for game-typed fields, so every such field points to the one
	/// shared instance.
	/// </summary>
	readonly List<Component> primary = new List<Component>();
	/// <summary>
	/// templates is the inactive root that BuildGame creates for "^" objects.
	/// </summary>
	GameObject templates;
	/// <summary>
	/// blank is the 1×1 sprite shared by every empty Sprite field, created the first time one is
	/// needed.
	/// </summary>
	Sprite blank;

	public SceneBuilder(GameHost host) { this.host = host; }

	public void BuildSplash()
	{
		var go = new GameObject("Splash");
		// The object stays inactive while its fields are set, so the component's Awake runs only
		// on activation, with them already in place.
		go.SetActive(false);
		var loading = go.AddComponent<LoadingController>();
		loading.RenvoBexLogo = go.AddComponent<Image>();
		// 30 steps of 0.05 s: scene 1 loads after 1.5 s instead of 60 s.
		loading.alphaFadingDelta = 0.02f;
		loading.alphaPauseFadingDelta = 0.05f;
		go.SetActive(true);
	}

	public void BuildGame()
	{
		templates = new GameObject("Templates");
		templates.SetActive(false);
		var root = new GameObject("GameManager");
		// The root stays inactive until the end of BuildGame, so no game component wakes before
		// everything is filled and wired.
		root.SetActive(false);
		// These root components, then the views, then the bars all join primary before any Fill
		// runs. That way fields of their types find them instead of creating new ones.
		foreach (var n in "GameManager StateMachine SettingsManager SNS SegmentAnalytics ShareMaster BranchSession AppsFlyerWrapper TextureStorage AudioController".Split(' '))
			primary.Add(root.AddComponent(TypeOf(n)));
		AddViews(Child(root.transform, "Screens"), typeof(ScreenBaseController));
		AddViews(Child(root.transform, "Overlays"), typeof(OverlayBaseController));
		foreach (var t in new[] { typeof(ProfileBarController), typeof(NotificationBarController), typeof(BackgroundMatchController), typeof(DebugPanel), typeof(HelpDeskWrapper) })
			primary.Add(Child(root.transform, t == typeof(HelpDeskWrapper) ? "HelpDesk" : t.Name).AddComponent(t));
		Get<DebugPanel>().gameObject.SetActive(false); // GameManager shows it in a debug build
		// Each primary component is filled at depth 0, and components created for its fields go
		// deeper through Add.
		foreach (var c in primary.ToArray()) Fill(c, 0);
		// Scene values come after Fill, because they write into objects Fill created, such as the
		// stats texts and the close button.
		SetSceneValues();
		root.SetActive(true);
	}

	// One inactive child per concrete view class (base classes of other views left out); the ViewManager shows one at a time.
	void AddViews(GameObject parent, Type baseType)
	{
		var views = Game.GetTypes().Where(t => baseType.IsAssignableFrom(t) && !t.IsAbstract).ToList();
		// Only leaf classes get a view: a class is dropped when another view class derives
		// directly from it. The name order fixes the child order, which Current relies on.
		foreach (var t in views.Where(t => !views.Any(o => o.BaseType == t)).OrderBy(t => t.Name))
		{
			var go = Child(parent.transform, t.Name);
			go.SetActive(false);
			primary.Add(go.AddComponent(t));
		}
	}

	void SetSceneValues()
	{
		// the scoring the game server stand-in applies (stubs/GameServer/data/settings.json)
		var settings = Get<SettingsManager>();
		settings.correctAnswerPointsDifficulty1 = 10;
		settings.correctAnswerPointsDifficulty2 = 20;
		settings.correctAnswerPointsDifficulty3 = 30;
		settings.finishedMatchXP = 20;
		settings.finishedMatchCurrency = 50;
		settings.victoryXPBonus = 50;
		settings.victoryBonusCurrency = 100;
		settings.friendListLength = 100;

		var sns = Get<SNS>();
		sns.GoogleConsoleProjectId = host.GcmProject;
		sns.IdentityPoolId = "us-east-1:00000000-0000-0000-0000-000000000000";
		sns.AndroidPlatformApplicationArn = "arn:aws:sns:us-east-1:000000000000:app/GCM/quiz";
		sns.devAndroid = "arn:aws:sns:us-east-1:000000000000:quiz-dev";
		sns.productionAndroid = "arn:aws:sns:us-east-1:000000000000:quiz";

		var server = Get<ServerSettingsScreenController>();
		server.defaultPort = host.ServerPort;
		server.languages = new List<AppLanguage> {
			new AppLanguage { isoCode = "en", languageName = "English" },
			new AppLanguage { isoCode = "de", languageName = "Deutsch" },
			new AppLanguage { isoCode = "es", languageName = "Espanol" },
			new AppLanguage { isoCode = "en", languageName = "Test", isTest = true },
		};

		var store = Get<StoreScreenController>();
		// Six rows are built under the store screen and filled at depth 0. They are not added to
		// primary.
		store.storeItemList = Enumerable.Range(1, 6).Select(i => (StoreListItem)Add(Child(store.transform, "StoreListItem" + i), typeof(StoreListItem), 0)).ToArray();

		var match = Get<MatchScreenController>();
		match.difficultyScreenDelay = 2f;
		match.waitBeforeDuelEnd = 2f;
		match.cardSlideOutDelaySecs = 0.5f;
		match.cardSlideInTimeoutSecs = 0.5f;
		// This includes inactive bars and those under the template root.
		foreach (var bar in Everywhere<TopBarController>()) bar.pointsBarUpdateTime = 0.5f;
		Get<PlayerCustomizationScreenController>().maxNameLength = 20; // the server refuses longer names too
		Get<ShareMaster>().screenshotFlash.length = 0.5f;
		var stats = Get<StatsScreenController>(); // the chart captions' templates
		foreach (var (text, template) in new[] { (stats.cmTxtWins, "<NUM> WINS"), (stats.cmTxtLosses, "<NUM> LOSSES"), (stats.cmTxtDraws, "<NUM> DRAWS"),
			(stats.cmTxtHeadline, "<NUM> MATCHES"), (stats.cmTxtSubline, "<NUM>% WON"), (stats.caTxtCorrect, "<NUM> CORRECT"), (stats.caTxtIncorrect, "<NUM> WRONG"),
			(stats.caTxtHeadline, "<NUM> ANSWERS"), (stats.caTxtSubline, "<NUM>% CORRECT") }) text.text = template;
		Get<FacebookConnectOverlay>().coinsText.text = "Connect to Facebook and get <NUM> NuCoins!"; // the overlay's template

		// Buttons and change handlers the scene wires to code.
		var profileBar = Get<ProfileBarController>();
		// Wire takes the first child's Button. The Spec entry "Button:Button" creates that child
		// under each navigation object.
		Wire(profileBar.btnBack, profileBar.OnClickBack);
		Wire(profileBar.btnOverlayClose, profileBar.OnClickOverlayClose);
		Wire(profileBar.btnScreenClose, profileBar.OnClickScreenClose);
		var redeem = Get<RedeemCodeOverlay>();
		// Both handlers ignore the new text and call the controller method.
		redeem.codeInputField.onValueChanged.AddListener(_ => redeem.OngoingInput());
		var find = Get<FindPlayerScreenController>();
		find.inputField.onValueChanged.AddListener(_ => find.OnInput());

		// The challenge screen's clip after "OpponentFound" ends with the animation event AnimationDoneTrigger.
		var clip = Get<ChallengeScreenController>().gameObject.AddComponent<AnimationEventStandIn>();
		clip.trigger = "OpponentFound"; clip.method = "AnimationDoneTrigger"; clip.length = 2f;

		// Animator states: a notification destroys itself after "FadeOut", the close button hides itself (it is the bar's first child).
		var notifications = Get<NotificationBarController>();
		notifications.closeNotificationsButton.transform.SetAsFirstSibling();
		notifications.closeNotificationsButton.GetComponent<Animator>().AddBehaviour("FadeOut", ScriptableObject.CreateInstance<CloseNotificationsButtonBehaviour>());
		notifications.notificationTemplate.GetComponent<Animator>().AddBehaviour("FadeOut", ScriptableObject.CreateInstance<NotificationBehaviour>());
	}

	static void Wire(GameObject navigationButton, UnityEngine.Events.UnityAction action) =>
		navigationButton.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(action);

	/// <summary>
	/// Throws InvalidOperationException when no primary component is a T.
	/// </summary>
	T Get<T>() where T : Component => (T)primary.First(c => c is T);
	/// <summary>
	/// Takes the distinct roots of all primary components plus the template root, and searches them
	/// including inactive objects.
	/// </summary>
	IEnumerable<T> Everywhere<T>() => primary.Select(c => c.transform.root).Append(templates.transform).Distinct().SelectMany(t => t.GetComponentsInChildren<T>(true));

	/// <summary>
	/// Game types are tried first, then UnityEngine, then UnityEngine.UI, so "Image" or "Animator"
	/// resolve to Unity's types unless the game defines that name.
	/// </summary>
	static Type TypeOf(string name) =>
		Game.GetType(name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name) ?? typeof(GameObject).Assembly.GetType("UnityEngine.UI." + name)
		?? throw new InvalidOperationException("no component type " + name);

	static GameObject Child(Transform parent, string name)
	{
		var go = new GameObject(name);
		// worldPositionStays false leaves the child's local transform at its defaults.
		go.transform.SetParent(parent, false);
		return go;
	}

	// The fields a scene file would hold for a component: public or [SerializeField], not hidden, declared in the game's classes.
	static IEnumerable<FieldInfo> Fields(Type type)
	{
		// The walk goes up while the class belongs to the game's assembly, so Unity base classes
		// contribute no fields.
		for (var t = type; t.Assembly == Game; t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(HideInInspector)) && !f.IsNotSerialized) yield return f;
	}

	void Fill(Component c, int depth)
	{
		// Components nested more than four levels below a primary one are left unfilled, which
		// stops chains of objects that would otherwise keep nesting.
		if (depth > 4) return;
		for (var t = c.GetType(); t.Assembly == Game; t = t.BaseType)
			if (Spec.TryGetValue(t.Name, out var own)) Apply(c.gameObject, own, depth);
		foreach (var f in Fields(c.GetType())) Fill(c, f, depth);
	}

	// Fills one empty field as the scene would, and returns its value.
	object Fill(Component c, FieldInfo f, int depth)
	{
		var v = f.GetValue(c);
		// A field that is already set is kept. Unity's == null also treats a destroyed object as
		// empty, so such a field is filled again.
		if (v != null && !(v is UnityEngine.Object o && o == null)) return v;
		Spec.TryGetValue(f.DeclaringType.Name + "." + f.Name, out var spec);
		var words = (spec ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
		var ft = f.FieldType;
		bool template = words.Contains("^");
		string target = words.FirstOrDefault(w => w[0] == '='), under = words.FirstOrDefault(w => w[0] == '@');
		if (words.Contains("-")) return null;
		// "-" returns before anything is set, leaving the field null. Then, in order: "=T" takes
		// the primary T (GameManager.debugPanel gets the DebugPanel from BuildGame); arrays get an
		// empty array; List<T> gets a new list; Sprite gets the shared blank. Other non-object
		// types stay unset. A non-template field of a game type reuses the primary component of
		// that type.
		if (target != null) v = Of(ft, primary.First(TypeOf(target.Substring(1)).IsInstanceOfType));
		else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
		else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
		else if (ft == typeof(Sprite)) v = blank ??= Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
		else if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) return v;
		else if (ft.Assembly == Game && !template && primary.FirstOrDefault(ft.IsInstanceOfType) is Component existing) v = existing;
		else
		{
			// The parent is the template root for "^". For "@f" it is the owner's field f, filled
			// first and taken as a Transform, so each DuelsScreenController empty-list button
			// lands under container. Otherwise the parent is the owner's own object.
			var parent = template ? templates.transform : under != null ? Of(typeof(Transform), Fill(c, f.DeclaringType.GetField(under.Substring(1)), depth)) : c.transform;
			var go = Child((Transform)parent, f.Name);
			// GameObject and Transform fields need no extra component. Any other field gets a
			// component of its type, filled one level deeper.
			if (ft != typeof(GameObject) && !typeof(Transform).IsAssignableFrom(ft)) Add(go, ft, depth);
			// Apply acts only on the "#", "!", "Name:Comp" and component words. "^", "@", "=" and
			// "-" do not start with a capital, so Apply ignores them.
			Apply(go, spec, depth);
			v = Of(ft, go);
		}
		f.SetValue(c, v);
		return v;
	}

	static object Of(Type type, object holder)
	{
		var go = holder as GameObject ?? ((Component)holder).gameObject;
		// Gives the object itself for a GameObject field, otherwise an existing component of the
		// type, adding one if there is none.
		return type == typeof(GameObject) ? go : go.GetComponent(type) ?? go.AddComponent(type);
	}

	void Apply(GameObject go, string spec, int depth)
	{
		foreach (var w in (spec ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
		{
			if (w[0] == '#') go.tag = w.Substring(1);
			else if (w == "!") go.SetActive(false);
			else if (w.Contains(':'))
			{
				var p = w.Split(':');
				// "Name:Comp" reuses a child with that name if there is one. For example,
				// "Button:Button" on btnBack gives btnBack/Button carrying a Button.
				Add(go.transform.Find(p[0])?.gameObject ?? Child(go.transform, p[0]), TypeOf(p[1]), depth);
			}
			else if (char.IsUpper(w[0])) Add(go, TypeOf(w), depth);
		}
	}

	Component Add(GameObject go, Type t, int depth)
	{
		// An existing component is reused, so applying a spec twice adds nothing. The component is
		// then filled one level deeper.
		var c = go.GetComponent(t) ?? go.AddComponent(t);
		Fill(c, depth + 1);
		return c;
	}
}

// An animator clip's animation event: the method on the same object runs `length` seconds after the trigger that plays the clip.
public class AnimationEventStandIn : MonoBehaviour
{
	public string trigger, method;
	public float length;
	/// <summary>
	/// due is -1 when no event is pending.
	/// </summary>
	float due = -1;

	void Update()
	{
		var animator = GetComponent<Animator>();
		// The trigger is consumed on the frame it is seen, and the timer starts or restarts. With
		// length 2 and the trigger seen at Time.time 5, method is sent on the first frame at or
		// after 7.
		if (animator.HasTrigger(trigger)) { animator.ResetTrigger(trigger); due = Time.time + length; }
		else if (due >= 0 && Time.time >= due) { due = -1; SendMessage(method); }
	}
}
