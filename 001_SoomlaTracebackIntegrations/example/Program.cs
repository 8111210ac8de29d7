// Does the host's part, as the Soomla SDK does: loads the integration through its private Instance and prints what it declares.
using System;
using System.Reflection;
using Soomla.Traceback;

public static class Program
{
	public static void Main()
	{
		Type type = Type.GetType("Soomla.Traceback.Integrations.AmazonAdsTracebackIntegration, SoomlaTracebackIntegrations", true);
		var integration = (NativeTracebackIntegration)type.GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		Console.WriteLine("name: " + integration.GetIntegrationName());
		Console.WriteLine("display name: " + integration.GetIntegrationDisplayName());
		Console.WriteLine("version: " + integration.GetIntegrationVersion());
		Console.WriteLine("dependencies: " + string.Join(", ", integration.GetDependencies()));
	}
}
