/// <summary>
/// Callback that receives a DirectMatchList together with an activeDuelsFetched bool flag.
/// </summary>
public delegate void DirectMatchListEventHandler(DirectMatchList directMatchList, bool activeDuelsFetched);
