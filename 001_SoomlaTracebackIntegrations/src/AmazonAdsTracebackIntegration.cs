/*
 * Supplies the native traceback base with this AmazonAds integration's fixed name, display name,
 * version and native library paths.
 */
namespace Soomla.Traceback.Integrations {
	public class AmazonAdsTracebackIntegration : NativeTracebackIntegration {

		private static AmazonAdsTracebackIntegration instance = null;
		private const string TAG = "SoomlaTraceback AmazonAdsIntegration";

		private AmazonAdsTracebackIntegration() {
		}

		/// <summary>
		/// Creates the only instance on first read, since the constructor is private, and returns
		/// that same object afterwards.
		/// </summary>
		private static AmazonAdsTracebackIntegration Instance {
			get {
				if (instance == null) {
					instance = new AmazonAdsTracebackIntegration();
				}
				return instance;
			}
		}

		public override string GetIntegrationName() {
			return "amazonads";
		}

		public override string GetIntegrationDisplayName() {
			return "AmazonAds";
		}

		public override string GetIntegrationVersion() {
			return "4.1.0";
		}

		/// <summary>
		/// The iOS static library comes first, the Android jar second.
		/// </summary>
		public override string[] GetDependencies() {
			return new string[2] {"Plugins/iOS/SoomlaTraceback/libAmazonAdsTracebackIntegration.a",
								"Plugins/Android/SoomlaTraceback/libs/AmazonAdsTracebackIntegration.jar"};
		}

		public override string GetiOSClassName() {
			return "";
		}

		public override string GetAndroidClassName() {
			return "";
		}
	}
}
