/*
 * Extends the battle character with what only a venturer carries: magic points, fatigue, money,
 * consumable items, and one equipped weapon and one armor. Equipment works through the inherited
 * Attack and Deffence: the equipped item's Power is added to them, and GetBaseAttack and
 * GetBaseDeffence subtract it back out. AddItem sends weapons and armor to the equip methods,
 * which keep the stronger piece and push the other into the item list; every other kind goes
 * straight into that list. Fatigue limits scale with level through FatigueMax, which IsTired,
 * IsMostTired and GetSpFg all read.
 */
using System;
using System.Collections;

using MakeDungeon.Const;
using MakeDungeon.Entity;

namespace MakeDungeon.Character
{
    /// <summary>
    /// 冒険者クラス
    /// </summary>
    public class Venturer : BattleCharacter
    {
        /// <summary>消費アイテムリスト</summary>
        private ArrayList items;

        /// <summary>適正フロアへ向かうかどうか</summary>
        private bool isGoAppropriateFloor;

        /// <summary>適正フロア</summary>
        private short appropriateFloor;

        /// <summary>到着した人数</summary>
        private short arriveCount;
        
        /// <summary>死亡した人数</summary>
        private short deadCount;

        /// <summary>行き止まりかどうか</summary>
        private bool isDeadEndFlg;

        /// <summary>戻る間隔のカウント</summary>
        private byte returnCount;

        /// <summary>唯一無二の野たれ死にカウント</summary>
        private byte disarriveCount;

        /// <summary>取得した経験値</summary>
        private long tentExp;

        /// <summary>職業</summary>
        private VenturerJob job;

        /// <summary>所持金</summary>
        private int money;

        /// <summary>現在装備している武器アイテム</summary>
        private ActionCommand arms;

        /// <summary>現在装備している防具アイテム</summary>
        private ActionCommand armer;

        /// <summary>種類</summary>
        private byte kind;

        /// <summary>疲労度</summary>
        private short fatigue;

        /// <summary>疲労度最大値</summary>
        private int fatigueMax;

        /// <summary>脱出フロア</summary>
        private int arrivalFloor;

        /// <summary>魔力</summary>
        private short mp;

        /// <summary>最大魔力</summary>
        private short mpMax;

        #region プロパティ

        /// <summary>
        /// 適正フロアへ向かうかどうか
        /// </summary>
        public bool IsGoAppropriateFloor
        {
            get { return isGoAppropriateFloor; }
            set { isGoAppropriateFloor = value; }
        }

        /// <summary>
        /// 適正フロア
        /// </summary>
        public short AppropriateFloor
        {
            get { return appropriateFloor; }
            set { appropriateFloor = value; }
        }
        /// <summary>
        /// 到着した人数
        /// </summary>
        public short ArriveCount
        {
            get { return arriveCount; }
            set { arriveCount = value; }
        }

        /// <summary>
        /// 死亡カウント
        /// </summary>
        public short DeadCount
        {
            get { return deadCount; }
            set { deadCount = value; }
        }

        /// <summary>
        /// 行き止まりフラグ
        /// </summary>
        public bool IsDeadEndFlg
        {
            get { return isDeadEndFlg; }
            set { isDeadEndFlg = value; }
        }

        /// <summary>
        /// 戻るカウント
        /// </summary>
        public byte ReturnCount
        {
            get { return returnCount; }
            set { returnCount = value; }
        }

        /// <summary>
        /// 唯一無二の野たれ死にカウント
        /// </summary>
        public byte DisarriveCount
        {
            get { return disarriveCount; }
            set { disarriveCount = value; }
        }

        /// <summary>
        /// 取得した経験値
        /// </summary>
        public long TentExp
        {
            get { return tentExp; }
            set { tentExp = value; }
        }

        /// <summary>
        /// 職業を取得
        /// </summary>
        public VenturerJob Job
        {
            get { return job; }
        }

        /// <summary>
        /// お金を取得
        /// </summary>
        public int Money
        {
            get { return money; }
            set { money = value; }
        }

        /// <summary>
        /// 種類を取得
        /// </summary>
        public byte Kind
        {
            get { return kind; }
        }

        /// <summary>
        /// 疲労度を取得
        /// </summary>
        public short Fatigue
        {
            get { return fatigue; }
            set { fatigue = value; }
        }

        /// <summary>
        /// 疲労度の最大値を取得
        /// </summary>
        public int FatigueMax
        {
            get
            {
                // Raises the base maximum by 10 percent per level and truncates. Base 100 at Lv 5
                // gives 100 * 1.5 = 150, and at Lv 0 it stays 100. GetFatigueMaxBase returns the
                // unscaled value.
                return (int)(this.fatigueMax * (1.0f + this.Lv * 0.1f));
            }
        }

        /// <summary>
        /// 脱出フロア
        /// </summary>
        public int ArrivalFloor
        {
            get { return arrivalFloor; }
            set { arrivalFloor = value; }
        }

        /// <summary>
        /// 魔力
        /// </summary>
        public short Mp
        {
            get { return mp; }
            set { mp = value; }
        }

        /// <summary>
        /// 最大魔力
        /// </summary>
        public short MpMax
        {
            get { return mpMax; }
            set { mpMax = value; }
        }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="name">名前</param>
        /// <param name="imgName">イメージ名</param>
        /// <param name="lv">レベル</param>
        /// <param name="kind">種類</param>
        /// <param name="search">探索力</param>
        /// <param name="hp">体力</param>
        /// <param name="mp">魔力</param>
        /// <param name="agi">素早さ</param>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <param name="status">状態</param>
        /// <param name="attack">攻撃力</param>
        /// <param name="deffence">防御力</param>
        /// <param name="fatigue">疲労度</param>
        /// <param name="exp">経験値</param>
        /// <param name="job">職業</param>
        public Venturer(int id,
            String name, String imgName, short lv, int kind, int search, int hp, int mp, int agi,
            int x, int y, int status, int attack, int deffence, int fatigue, long exp,
            VenturerJob job)
            : base(id, name, imgName, lv, search, hp, agi, x, y,
            status, attack, deffence, exp)
        {
            // mp sets both current and maximum magic points, so a venturer starts with full MP.
            this.mpMax = (short)mp;
            this.mp = (short)mp;
            this.job = job;
            this.money = 0;
            this.kind = (byte)kind;
            // Fatigue starts at 0. The fatigue argument is stored as the base maximum, not as the
            // current value.
            this.fatigue = 0;
            this.fatigueMax = fatigue;
            this.items = new ArrayList();
            this.isDeadEndFlg = false;
            this.deadCount = 0;
            this.appropriateFloor = 0;
        }

        /// <summary>
        /// 基礎疲労度
        /// </summary>
        /// <returns>レベル補正が入っていない最大疲労度</returns>
        public int GetFatigueMaxBase()
        {
            return this.fatigueMax;
        }

        /// <summary>
        /// 武器の攻撃力
        /// </summary>
        /// <returns></returns>
        public byte GetArmsPower()
        {
            // Returns 0 when no weapon is equipped.
            if (this.arms != null)
            {
                return this.arms.Power;
            }
            return 0;
        }

        /// <summary>
        /// 防具の防御力
        /// </summary>
        /// <returns></returns>
        public byte GetArmerPower()
        {
            if (this.armer != null)
            {
                return this.armer.Power;
            }
            return 0;
        }

        /// <summary>
        /// 武器のID
        /// </summary>
        /// <returns></returns>
        public int GetArmsId()
        {
            // Returns -1 when no weapon is equipped; GetArmerId does the same for armor.
            if (this.arms != null)
            {
                return this.arms.Id;
            }
            return -1;
        }

        /// <summary>
        /// 防具のID
        /// </summary>
        /// <returns></returns>
        public int GetArmerId()
        {
            if (this.armer != null)
            {
                return this.armer.Id;
            }
            return -1;
        }

        /// <summary>
        /// 基礎攻撃力
        /// </summary>
        /// <returns></returns>
        public int GetBaseAttack()
        {
            if (this.arms != null)
            {
                // Attack already includes the weapon's Power added by EquipArms, so subtracting it
                // gives the bare value: Attack 23 with a Power 8 weapon gives 15.
                return this.Attack - this.arms.Power;
            }
            return this.Attack;
        }

        /// <summary>
        /// 基礎防御力
        /// </summary>
        /// <returns></returns>
        public int GetBaseDeffence()
        {
            if (this.armer != null)
            {
                // Mirrors GetBaseAttack, using the armor's Power.
                return this.Deffence - this.armer.Power;
            }
            return this.Deffence;
        }

        /// <summary>
        /// 疲労度が最大かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsMostTired()
        {
            // The threshold is two and a half times the level-scaled maximum: with FatigueMax 150,
            // fatigue must exceed 375.
            return (!IsMonster()) && (this.fatigue > (this.FatigueMax * 2.5));
        }

        /// <summary>
        /// 疲労度がMAX値以上かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsTired()
        {
            // Strictly greater, so fatigue equal to FatigueMax does not count as tired yet.
            return (!IsMonster()) && (this.fatigue > this.FatigueMax);
        }
        
        /// <summary>
        /// 疲労度を割合で取得
        /// </summary>
        /// <returns></returns>
        public int GetSpFg()
        {
            // Integer percentage capped at 100 but with no lower bound. Fatigue 90 of FatigueMax
            // 150 gives 60, and fatigue 300 gives 200, which is cut to 100. A FatigueMax of 0, for
            // instance from a base maximum of 0, throws DivideByZeroException.
            int value = this.fatigue * 100 / this.FatigueMax;

            if (value > 100)
            {
                value = 100;
            }

            return value;
        }

        /// <summary>
        /// 消費アイテム数
        /// </summary>
        /// <returns>消費アイテム数</returns>
        public int GetItemCount()
        {
            return this.items.Count;
        }
        
        /// <summary>
        /// 消費アイテムの追加
        /// </summary>
        /// <param name="item">アイテム</param>
        public void AddItem(ActionCommand item)
        {
            // Weapons and armor never go straight into the list. They pass through the equip
            // methods, which either equip them or store whichever piece is weaker; every other
            // kind is kept as a consumable.
            switch (item.Kind)
            {
                case MainConst.ACTION_ARM:
                    this.EquipArms(item);
                    break;
                case MainConst.ACTION_ARMER:
                    this.EquipArmer(item);
                    break;
                default:
                    this.items.Add(item);
                    break;
            }
        }
        
        /// <summary>
        /// 脱出限界を超えているか
        /// </summary>
        /// <returns>超えているかどうか</returns>
        public bool IsOverUnReturnCount()
        {
            // True from 5 upward; the counter is changed only through the ReturnCount property.
            return (this.returnCount > 4);
        }

        /// <summary>
        /// 野たれ死に限界を超えているか
        /// </summary>
        /// <returns>超えているかどうか</returns>
        public bool IsOverDisArriveCount()
        {
            // Uses the same limit of more than 4, for the disarrive counter.
            return (this.disarriveCount > 4);
        }

        /// <summary>
        /// 消費アイテムを取得
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <returns>消費アイテムデータ</returns>
        public ActionCommand GetItem(int index)
        {
            return ((ActionCommand)this.items[index]);
        }
        
        /// <summary>
        /// 武器を装備する
        /// </summary>
        /// <param name="item">アイテム</param>
        public void EquipArms(ActionCommand item)
        {
            //現在の装備が無いか、優先度が低い場合は装備
            if ( this.arms == null || (this.arms.Power < item.Power))
            {
                //現在の武器がある場合はアイテムに追加してから装備
                if (this.arms != null)
                {
                    // A new weapon replaces the old one only with strictly higher Power; on a tie
                    // the new one goes to the items list. The old bonus is removed before the old
                    // weapon is stored, so Attack never carries two weapon bonuses. With Attack 20
                    // and a Power 5 weapon, a Power 8 weapon gives 20 - 5 = 15, then 15 + 8 = 23,
                    // and the Power 5 weapon becomes an item.
                    this.Attack -= this.arms.Power;
                    this.items.Add(this.arms);
                }
                //現在の武器を変更
                this.arms = item;
                this.Attack += item.Power;
            }
            else
            {
                //現在の武器のほうが攻撃力が高い場合はアイテム追加
                this.items.Add(item);
            }
        }

        /// <summary>
        /// 防具を装備する
        /// </summary>
        /// <param name="item">アイテム</param>
        public void EquipArmer(ActionCommand item)
        {
            //現在の装備が無いか、優先度が低い場合は装備
            if (this.armer == null || (this.armer.Power < item.Power))
            {
                //現在の防具がある場合は、アイテムに追加してから装備する
                if (this.armer != null)
                {
                    // Same swap as for weapons, applied to Deffence: equal Power keeps the current
                    // armor, and the replaced armor's bonus is removed before that armor is stored
                    // as an item.
                    this.Deffence -= this.armer.Power;
                    this.items.Add(this.armer);
                }
                // 現在の防具を変更
                this.armer = item;

                this.Deffence += item.Power;
            }
            else
            {
                //現在の防具のほうが防御力が高い場合は、アイテムを追加
                this.items.Add(item);
            }
        }

        /// <summary>
        /// アイテムの破棄
        /// </summary>
        /// <param name="index">インデックス</param>
        public void RemoveItem(int index)
        {
            // Later items shift down by one, so indices held by callers above this one move.
            this.items.RemoveAt(index);
        }

        /// <summary>
        /// 消費アイテムの検索
        /// </summary>
        /// <param name="kind">種別</param>
        /// <returns>該当するインデックス</returns>
        public int GetItemIndex(byte kind)
        {
            // Only the item list is searched, not the equipped weapon or armor; the first match
            // wins, and -1 means none.
            for (int i = 0; i < this.items.Count; i++)
            {
                if (((ActionCommand)this.items[i]).Kind == kind)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
