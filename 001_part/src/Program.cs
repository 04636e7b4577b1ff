namespace MakeDungeon
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
		static void Main(string[] args)
        {
			bool isTrial = false;
			// デフォルトでは体験版専用処理は無効
			// NDC にて "Trial" の引数が指定された場合に、体験版専用処理を有効にする
			#if TRIAL
			isTrial = true;
			#endif

            using (GameMain game = new GameMain(isTrial))
            {
                game.Run();
            }
        }
    }
#endif
}
