// Stand-in for the Soomla Traceback SDK's NativeTracebackIntegration: the base an integration plug-in overrides.
namespace Soomla.Traceback
{
	public abstract class NativeTracebackIntegration
	{
		protected NativeTracebackIntegration()
		{
		}

		public abstract string GetIntegrationName();
		public abstract string GetIntegrationDisplayName();
		public abstract string GetIntegrationVersion();
		public abstract string[] GetDependencies();
		public abstract string GetiOSClassName();
		public abstract string GetAndroidClassName();
	}
}
