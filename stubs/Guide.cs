// スタブ: XNA の GamerServices.Guide (Xbox のガイド画面、サインインのサービス) の代わり。
// MonoGame にはないため、ガイドは決して表示されない (IsVisible は常に false)。
namespace Microsoft.Xna.Framework.GamerServices
{
	public static class Guide
	{
		public static bool IsVisible
		{
			get { return false; }
		}
	}
}
