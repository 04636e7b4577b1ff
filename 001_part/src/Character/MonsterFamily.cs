using System;

using GameCommon.Entity;

namespace MakeDungeon.Character
{
    /// <summary>
    /// モンスター群クラス
    /// </summary>
    public class MonsterFamily : EntityBase
    {
        /// <summary>巣の名前</summary>
        private String nestName;
        /// <summary>モンスターのイメージファイル名</summary>
        private String imageName;

        #region プロパティ
        /// <summary>
        /// 巣の名前
        /// </summary>
        public String NestName
        {
            get { return nestName; }
        }

        /// <summary>
        /// モンスターのイメージファイル名
        /// </summary>
        public String ImageName
        {
            get { return imageName; }
        }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="name">名前</param>
        /// <param name="nestName">巣の名前</param>
        /// <param name="nestImageName">巣のイメージファイル名</param>
        public MonsterFamily(int id, String name, String nestName,
            String nestImageName) : base(id, name)
        {
            this.nestName = nestName;
            // The image name passed as nestImageName is the value ImageName returns; the
            // constructor takes no separate monster image name.
            this.imageName = nestImageName;
        }
    }
}
