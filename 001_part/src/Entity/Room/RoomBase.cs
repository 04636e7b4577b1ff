/*
 * Room definition holding kind, size, cost, mana, image name, grid position and a breeding timer.
 * The first constructor builds a template at position 0,0. The second copies a template to a new
 * position. The timer is driven by PastTime adding elapsed counts, IsPastTime checking breedTime
 * against breedCount, UpTime consuming one period and ResetTime clearing it.
 */
using GameCommon.Entity;

namespace MakeDungeon.Entity.Room
{
	public class RoomBase : EntityBase
	{
		protected const byte KND_NEST = 1;					/// 巣
		protected const byte KND_BOSS = 2;					/// ボス
		protected const byte KND_TRAP = 3;					/// 罠
		protected const byte KND_TREASURE = 4;				/// お宝部屋

		private short cost;									/// コスト
		private short mana;									/// マナ（属性値）
		private int breedCount;								/// 必要なモンスター生産回数
		private int breedTime;								/// 生産時間
		private string imageName;							/// 画像名
		private byte kind;									/// 巣か罠か
		private byte x;										/// X座標
		private byte y;										/// Y座標
		private byte width;									/// 横幅
		private byte depth;									/// 縦幅

		public short Cost { get { return cost; } }
		public short Mana { get { return mana; } }
		public int BreedCount { get { return breedCount; } }
		public int BreedTime { 
			get { return breedTime; }
			set { breedTime = value; }
		}
		public string ImageName { get { return imageName; } }
		public byte Kind { get { return kind; } }
		public byte X { 
			get { return x; } 
			set { x = value; }
		}
		public byte Y { 
			get { return y; } 
			set { y = value; }
		}
		public byte Width { get { return width; } }
		public byte Depth { get { return depth; } }

		public RoomBase(int id, string name, string imageName, byte kind, byte width, byte depth, int breedCount, short cost, short mana) : base(id, name)
		{
			Init(imageName, kind, 0, 0, width, depth, breedCount, cost, mana);
		}

		/// <summary>
		/// Copies everything from rb except position, and breedTime restarts at 0 instead of taking
		/// rb's value.
		/// </summary>
		public RoomBase(RoomBase rb, byte x, byte y) : base(rb.Id, rb.Name)
		{
			Init(rb.ImageName, rb.Kind, x, y, rb.Width, rb.Depth, rb.BreedCount, rb.Cost, rb.Mana);
		}

		private void Init(string imageName, byte kind, byte x, byte y, byte width, byte depth, int breedCount, short cost, short mana) 
		{
			this.imageName = imageName;
			this.kind = kind;
			this.x = x;
			this.y = y;
			this.width = width;
			this.depth = depth;
			this.breedCount = breedCount;
			this.breedTime = 0;
			this.cost = cost;
			this.mana = mana;
		}

		/// <summary>
		/// With breedCount 0 this is true whenever breedTime is not negative.
		/// </summary>
		public bool IsPastTime() {
			return (breedTime >= breedCount);
		}

		public void PastTime(int count) {
			breedTime += count;
		}

		/// <summary>
		/// Subtracts one period instead of zeroing, so overflow carries over. With breedCount 10
		/// and breedTime 23, the result is 13, which is still past, so the caller can repeat.
		/// Calling it before the period is reached makes breedTime negative.
		/// </summary>
		public void UpTime() {
			breedTime -= breedCount;
		}

		public void ResetTime() {		
			breedTime = 0;
		}
			
		public bool IsNest() {
			return IsMatchKind(KND_NEST);
		}

		public bool IsTrap() {
			return IsMatchKind(KND_TRAP);
		}

		public bool IsBoss() {
			return IsMatchKind(KND_BOSS);
		}

		public bool IsTreasure() {
			return IsMatchKind(KND_TREASURE);
		}

		/// <summary>
		/// Exact comparison, so a kind outside 1 to 4 matches none of the Is checks.
		/// </summary>
		private bool IsMatchKind(byte kind) 
		{
			if (kind == this.kind) {
				return true;
			}

			return false;
		}

		protected void SetCost(short cost) {
			this.cost = cost;
		}
	}
}
