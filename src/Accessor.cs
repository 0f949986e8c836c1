/// <summary>
/// Service locator handed to every screen and overlay; the last one created is Accessor.instance.
/// </summary>
public class Accessor
{
	public static Accessor instance;

	public DataAccessor Data { get; set; }
	public NetworkGameService GameService { get; set; }
	public SettingsManager Settings { get; set; }
	public ViewManager<ScreenBaseController> ScreenViewManager { get; set; }
	public ViewManager<OverlayBaseController> OverlayViewManager { get; set; }

	public Accessor()
	{
		instance = this;
	}
}
