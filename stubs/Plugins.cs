// Stand-ins for two small device wrappers: MyAdAdapter (the ad banner: no ads are shown here) and
// iOSSystem (iOS version checks: the device here is Android).
public static class MyAdAdapter
{
	public static void SetDestroy() { }
}

public static class iOSSystem
{
	public static bool IsEnableUpdateOS6() { return false; }
}
