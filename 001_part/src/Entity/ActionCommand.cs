/*
 * Holds one item or magic entry: id and name in EntityBase, price as int, and rank, power and kind
 * narrowed to byte, with isEquip the only field that can change after construction.
 */
namespace MakeDungeon.Entity
{
    using GameCommon.Entity;
    
    /// <summary>
    /// アイテム or 魔法 を管理するクラス です。
    /// </summary>
    public class ActionCommand : EntityBase
    {
        private int price;
        private byte rank;
        private byte power;
        private byte kind;
        private bool isEquip;

        public int Price
        {
            get { return price; }
        }

        public byte Rank
        {
            get { return rank; }
        }

        public byte Power
        {
            get { return power; }
        }

        public byte Kind
        {
            get { return kind; }
        }

        public bool IsEquip
        {
            get { return isEquip; }
            set { isEquip = value; }
        }

        /// <summary>
        /// コンストラクタ です。
        /// アイテム or 魔法 を管理するクラス のインスタンスを初期化します。
        /// </summary>
        /// <param name="name">メニューに表示する文字列</param>
        public ActionCommand(int id, string name, int rank, int power, int kind, int price) : base(id, name)
        {
            Init(rank, power, kind, price);
        }

        public ActionCommand(ActionCommand act) : base(act.Id, act.name)
        {
            Init(act.Rank, act.Power, act.Kind, act.Price);
        }

        /// <summary>
        /// Both constructors end here, so every new instance, copies included, starts with isEquip
        /// false. The casts keep only the low 8 bits in the default unchecked context, so a power
        /// of 300 is stored as 44.
        /// </summary>
        private void Init(int rank, int power, int kind, int price)
        {
            this.price = price;
            this.rank = (byte)rank;
            this.power = (byte)power;
            this.kind = (byte)kind;
            this.isEquip = false;
        }
    }

}
