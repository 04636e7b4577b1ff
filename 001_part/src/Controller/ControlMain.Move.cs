/*
 * Advances the dungeon simulation by one tick. Move walks every floor and first settles each
 * venturer: death payout, fatigue and status effects, retreat or recovery commands, battle
 * detection and walking. It then settles each room: monster nests, boss rooms and aging treasure.
 * Venturer and monster lists are changed while they are being iterated, so each removal steps the
 * loop index back to revisit the shifted slot. Mana, Exp, Famous and the battle list live on the
 * shared game entity, so rewards, spawn costs and new fights all go through it. MoveCharacter
 * throttles walking by agility, builds a direction-relative view cone sized by GetFieldView, and
 * passes it to Search or Move.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using MakeDungeon.Character;
using MakeDungeon.Const;

namespace MakeDungeon.Controller
{
    /// <summary>
    /// ゲームを動かすメイン処理
    /// </summary>
    public partial class ControlMain : ControlBase
    {
        /// <summary>
        /// 冒険者などの行動
        /// </summary>
        private void Move()
        {
            // Floors are processed in order, and each floor finishes all its venturers before its
            // rooms, so monsters see venturer positions already updated this tick.
            for (int i = 0; i < this.GetFloorCount(); i++)
            {
                // The count is re-read on every pass because venturers can leave the floor's list
                // inside the loop body.
                for (int j = 0; j < this.GetVenturerCount(i); j++)
                {
                    Venturer v = this.GetVenturer(i, j);

                    //HPが0の冒険者はいなくなる
                    if(v.Hp <= 0)
                    {

                        //マナ、EXP加算
                        this.GetGameEntity().Mana += v.Lv * 50;
                        this.GetGameEntity().Exp += v.Lv;
                        // Rank-up threshold is Famous squared times 10; with Famous 2 the Exp must
                        // exceed 40, and only the surplus above 40 is kept.
                        if (this.GetGameEntity().Exp > this.GetGameEntity().Famous * this.GetGameEntity().Famous * 10)
                        {
                            this.GetGameEntity().Exp -= this.GetGameEntity().Famous * this.GetGameEntity().Famous * 10;
                            this.GetGameEntity().Famous += 1;
                            if(this.GetGameEntity().Famous > 3)
                            {
                                this.GetGameEntity().Famous = 3;
                            }
                            // FloorAddEvent runs on every threshold crossing, including when
                            // Famous was already 3 and the cap pulls it back.
                            FloorAddEvent();
                        }

                        //財宝を持ち帰る予定だった冒険者かどうか
                        if (v.IsMostTired())
                        {
                            // A fallen venturer that was the most tired one has its ReturnCount
                            // raised before being sent to rest.
                            v.ReturnCount++;
                        }

                        //帰還状態
                        v.Status = MainConst.STS_REST;

                        // Integer halving: Money 7 becomes 3, so a fallen venturer loses at least
                        // half of what it carried.
                        v.TentExp /= 2;
                        v.Money /= 2;
                        v.ArriveCount = 0;

                        // RemoveVenturer shifts later venturers down one slot, so j is stepped
                        // back to read the same index again next pass.
                        this.RemoveVenturer(v, i);
                        this.GetGameEntity().DeadCount++;
                        j--;
                        this.UpdatePolygon();
                        continue;
                    }

                    //疲労度変化
                    v.Fatigue++;
                    // Fighting costs two fatigue per tick, and a fighting venturer skips status
                    // ticking, commands and walking for this tick.
                    if (v.IsBattle)
                    {
                        v.Fatigue++;
                    }
                    else if (v.Status == MainConst.STS_PLYZE || v.Status == MainConst.STS_STONE || v.Status == MainConst.STS_SLEEP)
                    {
                        // Paralysis, stone and sleep use up the whole tick: no commands, battle
                        // search or walking until the count runs out.
                        v.AbnormalCount--;
                        if (v.AbnormalCount <= 0)
                        {
                            v.Status = MainConst.STS_NORMAL;
                        }
                    }
                    else
                    {
                        if (v.Status == MainConst.STS_POISON)
                        {
                            // When a poison command is used, it replaces this tick's damage and
                            // the AbnormalCount decrement.
                            if (!this.UseActionCommand(v, MainConst.ACTION_POIZON))
                            {
                                // Damage is 2% of HpMax truncated to a short, with a floor of 1:
                                // HpMax 30 gives 0.6, then 0, raised to 1; HpMax 250 gives 5.
                                short damage = (short)(v.HpMax * 0.02f);
                                if (damage < 1) damage = 1;
                                v.Hp -= damage;
                                v.AbnormalCount--;
                            }
                            // Checked after the command branch as well, so a count already at zero
                            // clears the poison either way.
                            if (v.AbnormalCount <= 0)
                            {
                                v.Status = MainConst.STS_NORMAL;
                            }
                        }

                        //疲労度が高い場合は帰還行動する
                        if (v.IsTired())
                        {
                            // A true result from UseActionCommand ends this venturer's tick; the
                            // return branch also steps j back, treating a successful return as
                            // removal from this floor's list.
                            if (this.UseActionCommand(v, MainConst.ACTION_FATIGUE))
                                continue;
                            else if (this.UseActionCommand(v, MainConst.ACTION_RETURN))
                            {
                                j--;
                                continue;
                            }
                        }
                        // Integer division: HpMax 50 triggers below 10 Hp, while HpMax under 5
                        // gives a threshold of 0 that no living venturer falls under.
                        if (v.Hp < v.HpMax / 5)
                        {
                            if (this.UseActionCommand(v, MainConst.ACTION_HP))
                                continue;
                            else if (this.UseActionCommand(v, MainConst.ACTION_RETURN))
                            {
                                j--;
                                continue;
                            }
                        }

                        // On floor 0 a venturer first tries the last-floor command; if that
                        // succeeds, battle search and walking are skipped.
                        if (v.Floor != 0 || !this.UseActionCommand(v, MainConst.ACTION_LAST_FLOOR))
                        {
                            // Rooms are scanned in order; the venturer joins the first fight
                            // found, against at most one monster per nest room.
                            for (int k = 0; k < this.GetRoomCount(i); k++)
                            {
                                // In a nest, the first living monster on the venturer's tile or
                                // one of its four orthogonal neighbours starts the battle.
                                if (this.IsRoomNest(i, k))
                                {
                                    for (int l = 0; l < this.GetMonsterCount(i, k); l++)
                                    {
                                        if (this.IsAround(v, this.GetMonster(i, k, l)) && this.GetMonster(i, k, l).Hp > 0) {
                                            this.GetGameEntity().BattleAction.Add(this.GetMonster(i, k, l), v);
                                            break;
                                        }
                                    }
                                }
                                else if (this.IsRoomBoss(i, k) && IsAppearBoss(i, k) && this.IsBossAround(this.GetBoss(i, k), v) && GetBoss(i, k).Hp > 0)
                                {
                                    // A boss fights only after it has appeared, while alive, and
                                    // when the venturer is anywhere in the 3x3 block around it.
                                    this.GetGameEntity().BattleAction.Add(this.GetBoss(i, k), v);
                                }

                                // Stopping here keeps a venturer from being added to battles in
                                // several rooms in the same tick.
                                if (v.IsBattle) break;
                            }

                            if (!v.IsBattle)
                            {
                                // A tired venturer stands still on even fatigue values, and only
                                // the most tired one loses 1 Hp there; on odd values it walks as
                                // usual.
                                if (v.IsTired() && v.Fatigue % 2 == 0)
                                {
                                    //最も疲れている
                                    if (v.IsMostTired())
                                        v.Hp--;
                                }
                                else
                                {
                                    // MoveCharacter can take the venturer off this floor's list,
                                    // so counts before and after are compared to decide whether j
                                    // must step back.
                                    int beforeVenturerCount = this.GetVenturerCount(i);
                                    this.MoveCharacter(v);
                                    if (this.GetVenturerCount(i) == 0) {
                                        break;
                                    }
                                    // Any drop in the count means the current slot now holds the
                                    // next venturer, so j is decremented to avoid skipping it.
                                    if (beforeVenturerCount > this.GetVenturerCount(i))
                                    {
                                        j--;
                                    }
                                }
                            }
                        }
                    }
                }

                //それぞれの部屋の宝物取得時間を減らす
                for (int l = 0; l < this.GetRoomCount(i); l++)
                {
                    // Every room's timer advances one tick, including treasure and boss rooms,
                    // before its type-specific handling.
                    this.GetRoom(i, l).PastTime(1);

                    //モンスターが発生する部屋のイベント
                    if (this.IsRoomNest(i, l))
                    {
                        for (int j = 0; j < this.GetMonsterCount(i, l); j++)
                        {
                            //モンスターデータ
                            Monster monster = this.GetMonster(i, l, j);
                            // Exp a monster earned above the nest's base value moves into the nest
                            // pool and the monster is reset to base: 130 against base 100 adds 30.
                            this.GetRoomNest(i, l).Exp += monster.Exp - this.GetRoomNest(i, l).GetBaseExp();
                            this.GetMonster(i, l, j).Exp = this.GetRoomNest(i, l).GetBaseExp();

                            //モンスターの倒れるイベント
                            if (monster.Hp <= 0)
                            {
                                // RemoveMonster shifts later monsters down, hence j--; the break
                                // leaves once the nest is empty.
                                this.GetRoomNest(i, l).RemoveMonster(j);
                                j--;
                                if (this.GetMonsterCount(i, l) == 0) {
                                    break;
                                }
                                continue;
                            }
                            else if (monster.Status == MainConst.STS_PLYZE || monster.Status == MainConst.STS_STONE || monster.Status == MainConst.STS_SLEEP)
                            {
                                // While the count stays above zero the monster skips battle search
                                // and wandering; on the tick it reaches zero it recovers and acts
                                // normally.
                                monster.AbnormalCount--;
                                if (monster.AbnormalCount > 0)
                                {
                                    continue;
                                }
                                monster.Status = MainConst.STS_NORMAL;
                            }
                            else if (monster.Status == MainConst.STS_POISON)
                            {
                                //毒
                                monster.Hp--;
                                // Monster poison costs a flat 1 Hp per tick, unlike the percentage
                                // damage venturers take.
                                monster.AbnormalCount--;
                                if (monster.AbnormalCount <= 0)
                                {
                                    monster.Status = MainConst.STS_NORMAL;
                                }
                            }

                            // Monsters already fighting neither search nor move; otherwise the
                            // first living venturer on the same or an orthogonally adjacent tile
                            // is engaged.
                            if (!monster.IsBattle)
                            {
                                //モンスターの周りにいる冒険者を探して発見する
                                for (int k = 0; k < this.GetVenturerCount(i); k++)
                                {
                                    if (this.IsAround(monster, this.GetVenturer(i, k)) && GetVenturer(i, k).Hp > 0)
                                    {
                                        this.GetGameEntity().BattleAction.Add(monster, this.GetVenturer(i, k));
                                        break;
                                    }
                                }

                                //発見していなければうろつく
                                if (!monster.IsBattle)
                                {
                                    this.MoveCharacter(monster);
                                }
                            }

                        }

                        //一定時間プレイしたら、一匹増える
                        if (this.GetRoom(i, l).IsPastTime())
                        {
                            // GetMaxCount receives the floor as a 1-based number (i + 1), while
                            // IncreaseMonster receives the 0-based index; a full nest restarts its
                            // timer instead of spawning.
                            if (this.GetMonsterCount(i, l) < this.GetRoomNest(i, l).GetMaxCount(i + 1))
                            {
                                this.GetRoomNest(i, l).UpTime();
                                // The second argument is GetRandomNumber() % 5 + 1.
                                this.GetRoomNest(i, l).IncreaseMonster(i, this.GetRandomNumber() % 5 + 1);
                                // Each spawn is paid in mana as room Cost × monster Lv × 8: Cost 3
                                // at Lv 2 costs 48.
                                this.GetGameEntity().Mana -= this.GetRoom(i, l).Cost * this.GetRoomNest(i, l).GetMonsterData().Lv * 8;
                            } 
                            else
                            {
                                this.GetRoomNest(i, l).ResetTime();
                            }
                        }

                        //一定EXP経験したらレベルアップ
                        if (this.GetRoomNest(i, l).Exp > this.GetRoomNest(i, l).GetMonsterData().Lv * this.GetRoomNest(i, l).GetMonsterData().Lv * 500)
                        {
                            // The nest levels when its pool exceeds Lv squared × 500 (Lv 3 needs
                            // over 4500); the surplus is kept and at most one level is gained per
                            // tick.
                            this.GetRoomNest(i, l).Exp -= this.GetRoomNest(i, l).GetMonsterData().Lv * this.GetRoomNest(i, l).GetMonsterData().Lv * 500;
                            this.GetRoomNest(i, l).GetMonsterData().Lv += 1;
                            // Growth goes into the nest's shared monster data, using modulus 3 for
                            // HpMax and modulus 2 for the other stats.
                            this.GetRoomNest(i, l).GetMonsterData().HpMax += (short)(this.GetRandomNumber() % 3);
                            this.GetRoomNest(i, l).GetMonsterData().Agi += (short)(this.GetRandomNumber() % 2);
                            this.GetRoomNest(i, l).GetMonsterData().Attack += (short)(this.GetRandomNumber() % 2);
                            this.GetRoomNest(i, l).GetMonsterData().Deffence += (short)(this.GetRandomNumber() % 2);
                        }
                    }
                    else if (this.IsRoomBoss(i, l))
                    {
                        //ボスが居るかどうか
                        if (this.GetRoomBoss(i, l).IsAppear())
                        {
                            //現れたら時間リセット
                            this.GetRoomBoss(i, l).ResetTime();

                            //ボスデータ
                            Monster boss = this.GetBoss(i, l);

                            //ボスが倒れたら消えるイベント
                            if (boss.Hp <= 0)
                            {
                                // A defeated boss is removed, and continue skips its Exp, healing
                                // and battle search for this tick.
                                this.GetRoomBoss(i, l).Remove();
                                continue;
                            }

                            //EXP
                            this.GetRoomBoss(i, l).Exp += boss.Exp - this.GetBossData(i, l).Exp;
                            // Same bookkeeping as nests: the boss's Exp above the boss data value
                            // is moved into the room pool and the boss is reset.
                            boss.Exp = this.GetBossData(i, l).Exp;


                            // Boss rooms use a fixed 10000 threshold at every level and grow stats
                            // with larger moduli (15 for HpMax, 5 for the others).
                            if (this.GetRoomBoss(i, l).Exp > 10000)
                            {
                                this.GetRoomBoss(i, l).Exp -= 10000;
                                this.GetBossData(i, l).Lv += 1;
                                this.GetBossData(i, l).HpMax += (short)(this.GetRandomNumber() % 15);
                                this.GetBossData(i, l).Agi += (short)(this.GetRandomNumber() % 5);
                                this.GetBossData(i, l).Attack += (short)(this.GetRandomNumber() % 5);
                                this.GetBossData(i, l).Deffence += (short)(this.GetRandomNumber() % 5);
                            }


                            //一定時間ごとにHPが回復
                            boss.MoveCount++;
                            // MoveCount is reset to 0 on reaching 1439, so this tick's increments
                            // heal once every 1439 ticks; HpMax 400 heals 20, capped at HpMax.
                            if (boss.MoveCount % 1440 == 1439)
                            {
                                boss.MoveCount = 0;
                                boss.Hp += (short)(boss.HpMax / 20);
                                if (boss.Hp > boss.HpMax)
                                {
                                    boss.Hp = boss.HpMax;
                                }
                            }

                            //ボスの周りにいる冒険者を探して発見する
                            for (int j = 0; j < this.GetVenturerCount(i); j++)
                            {
                                // Unlike nests, the boss skips venturers already in battle and
                                // checks the full 3x3 block, engaging only the first match.
                                if (this.IsBossAround(boss, this.GetVenturer(i, j)) && GetVenturer(i, j).Hp > 0 && !GetVenturer(i, j).IsBattle)
                                {
                                    this.GetGameEntity().BattleAction.Add(boss, this.GetVenturer(i, j));
                                    break;
                                }
                            }
                        }
                        else if (this.GetRoom(i, l).IsPastTime())
                        {
                            //一定時間ほったから配置
                            this.GetRoomBoss(i, l).Appear();
                            // The room timer is reset on every tick the boss is present, so it
                            // only counts while the boss is absent; the boss then appears for Lv ×
                            // Cost × 30 mana (Lv 2, Cost 5 costs 300).
                            this.GetGameEntity().Mana -= this.GetBossData(i, l).Lv * this.GetRoomBoss(i, l).Cost * 30;
                        }
                    }
                    else if (this.IsRoomTreasure(i, l) && this.GetRoomTreasure(i, l).IsOver3Day())
                    {
                        //三日経過したら宝物が色あせてマナ放出
                        this.GetGameEntity().Mana -= this.GetRoomTreasure(i, l).Mana;
                        // After the mana drain the room's time is reset, so a treasure left alone
                        // drains again each time it passes the threshold.
                        this.GetRoomTreasure(i, l).ResetTime();

                        // Event 35 fires only the first time any treasure fades.
                        if (!this.GetGameEntity().IsEventExec(35))
                        {
                            this.ExecEvent(35);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 2つのバトルキャラクター同士の距離が隣り合っているかどうか
        /// </summary>
        /// <param name="bc1"></param>
        /// <param name="bc2"></param>
        private bool IsAround(BattleCharacter bc1, BattleCharacter bc2)
        {
            // True for the same tile or one of the four orthogonal neighbours; diagonals do not
            // count.
            return
                (bc1.X == bc2.X - 1 && bc1.Y == bc2.Y) ||
                (bc1.X == bc2.X + 1 && bc1.Y == bc2.Y) ||
                (bc1.X == bc2.X && bc1.Y == bc2.Y - 1) ||
                (bc1.X == bc2.X && bc1.Y == bc2.Y + 1) ||
                (bc1.X == bc2.X && bc1.Y == bc2.Y);
        }

        /// <summary>
        /// ボスの周囲に冒険者がいるかどうか
        /// </summary>
        /// <param name="boss"></param>
        /// <param name="venturer"></param>
        private bool IsBossAround(BattleCharacter boss, BattleCharacter venturer)
        {
            // True anywhere in the 3x3 block centred on the boss, diagonals and the boss's own
            // tile included.
            return venturer.X >= boss.X - 1 && venturer.X <= boss.X + 1 && venturer.Y >= boss.Y - 1 && venturer.Y <= boss.Y + 1;
        }

        /// <summary>
        /// 冒険者やモンスターの移動
        /// </summary>
        /// <param name="bc"></param>
        private void MoveCharacter(BattleCharacter bc)
        {
            //移動できるだけ進む
            bc.MoveCount++;
            // Move period is 4 - Agi/100 with integer division: Agi 50 moves every 4th tick, 150
            // every 3rd, 250 every 2nd.
            if (bc.MoveCount % (4 - bc.Agi / 100) > 0)
            {
                return;
            }
            else if (bc.MoveCount > 1000)
            {
                // The wrap only happens on ticks that pass the throttle, which keeps the counter
                // bounded.
                bc.MoveCount = 0;
            }

            //視野
            int view = this.GetFieldView(bc);
            // Rows form a cone: row 0 is one tile farthest ahead, rows 1 to view widen by two
            // tiles each, and the final row is three tiles behind.
            byte[][] field = new byte[view + 2][];

            //二次元配列生成
            //本来は普通の四角をななめにした形にしたいので、0(空白)を代入しておく
            //1行目
            field[0] = new byte[1];

            int i;
            //視野－2行分
            for (i = 1; i <= field.Length - 2; i++)
            {
                // Row i holds 2i+1 tiles; with view 3 the row lengths are 1, 3, 5, 7, 3.
                field[i] = new byte[(i + 1) * 2 - 1];
            }

            //最後の行
            field[field.Length - 1] = new byte[3];

            //視野内の状態を二次配列に代入
            switch (bc.Direction)
            {
                // North means decreasing Y. Row j lies at Y - view + j and spans X-j to X+j, so
                // row view is the character's own row and the last row is Y+1; tiles off the floor
                // read as B_WALL.
                case MainConst.D_NORTH:
                    //上
                    int y1 = bc.Y - view;
                    for (int j = 0; j < field.Length; j++)
                    {
                        if (j == 0)
                        {
                            field[0][0] = (y1 < 0 || y1 >= this.GetFloorMaxY(bc.Floor)) ? MainConst.B_WALL : this.GetFloorPart(bc.Floor, bc.X, y1);
                        }
                        else
                        {
                            // The last row starts at X-1 so that its three tiles sit directly
                            // behind the character.
                            int x0 = (j < field.Length - 1) ? bc.X - j : bc.X - 1;
                            for (int k = 0; k < field[j].Length; k++)
                            {
                                field[j][k] = (y1 < 0 || y1 >= this.GetFloorMaxY(bc.Floor) || x0 < 0 || x0 >= this.GetFloorMaxX(bc.Floor)) ?
                                    MainConst.B_WALL : this.GetFloorPart(bc.Floor, x0, y1);
                                x0++;
                            }
                        }
                        y1++;
                    }
                    break;


                // South mirrors north: rows start at Y + view and fill with decreasing X, so in
                // every direction index 0 of a row is the tile on the character's left.
                case MainConst.D_SOUTH:
                    //下
                    int y2 = bc.Y + view;
                    for (int j = 0; j < field.Length; j++)
                    {
                        if (j == 0)
                        {
                            // Only the upper bound is tested for the farthest tile here, while the
                            // other rows test all four bounds.
                            field[0][0] = (y2 < this.GetFloorMaxY(bc.Floor)) ? this.GetFloorPart(bc.Floor, bc.X, y2) : MainConst.B_WALL;
                        }
                        else
                        {

                            int x0 = (j < field.Length - 1) ? bc.X + j : bc.X + 1;

                            for (int k = 0; k < field[j].Length; k++)
                            {
                                field[j][k] = (y2 < 0 || y2 >= this.GetFloorMaxY(bc.Floor) || x0 < 0 || x0 >= this.GetFloorMaxX(bc.Floor)) ?
                                    MainConst.B_WALL : this.GetFloorPart(bc.Floor, x0, y2);
                                x0--;
                            }
                        }
                        y2--;
                    }
                    break;

                // East scans columns from X + view down to X - 1, filling each row with increasing
                // Y.
                case MainConst.D_EAST:
                    //左
                    int x1 = bc.X + view;
                    // The condition x1 > X - 2 gives view + 2 passes, the same count as
                    // field.Length.
                    for (int j = 0; x1 > bc.X - 2; j++)
                    {
                        if (j == 0)
                        {
                            field[0][0] = (x1 >= this.GetFloorMaxX(bc.Floor)) ? MainConst.B_WALL : this.GetFloorPart(bc.Floor, x1, bc.Y);
                        }
                        else
                        {

                            int y0 = (j < field.Length - 1) ? bc.Y - j : bc.Y - 1;

                            for (int k = 0; k < field[j].Length; k++)
                            {
                                field[j][k] = (x1 >= this.GetFloorMaxX(bc.Floor) || x1 < 0 || y0 >= this.GetFloorMaxY(bc.Floor) || y0 < 0) ?
                                    MainConst.B_WALL : this.GetFloorPart(bc.Floor, x1, y0);
                                y0++;
                            }
                        }
                        x1--;
                    }
                    break;

                // West scans columns from X - view up to X + 1, filling each row with decreasing
                // Y.
                case MainConst.D_WEST:
                    //右
                    int x2 = bc.X - view;
                    for (int j = 0; j < field.Length; j++)
                    {
                        if (j == 0)
                        {
                            field[0][0] = (x2 < 0 || x2 >= this.GetFloorMaxX(bc.Floor)) ? MainConst.B_WALL : this.GetFloorPart(bc.Floor, x2, bc.Y);
                        }
                        else
                        {
                            // The last row uses Y+1 for its start, as the other directions do, so
                            // its three tiles are the ones behind the character.
                            int y0 = (j < field.Length - 1) ? bc.Y + j : bc.Y + 1;

                            for (int k = 0; k < field[j].Length; k++)
                            {
                                field[j][k] = (x2 < this.GetFloorMaxX(bc.Floor) && x2 >= 0 && y0 < this.GetFloorMaxY(bc.Floor) && y0 >= 0) ?
                                    this.GetFloorPart(bc.Floor, x2, y0) : MainConst.B_WALL;
                                y0--;
                            }
                        }
                        x2++;
                    }
                    break;
            }

            //行動操作がしやすい値の代入
            int bcY = field.Length - 2;  //一番近い行の添え字
            // Row view is the character's own row, and half its length is its centre: with view 3,
            // field[3] has 7 tiles and index 3 is the character's tile.
            int bcX = field[bcY].Length / 2;  //一番近い行の一番左の要素の添え字
            // Half of row view-1 is its centre, the tile directly ahead of the character; with
            // view 3 that is index 2 of a 5-tile row.
            int frntX = field[bcY - 1].Length / 2;  //一つ近い行の一番左の要素の添え字

            // Search gets the first chance to act on the cone; Move runs only when Search returns
            // false.
            if (!Search(bc, field, bcX, bcY))
            {
                Move(bc, field, bcX, bcY, frntX);
            }

            //曲がり角にいるなら、曲がり角情報に自分のIDを登録
            this.SetTurningPoint(bc);

        }

        /// <summary>
        /// 視界を求める
        /// </summary>
        /// <param name="bc"></param>
        /// <returns></returns>
        private int GetFieldView(BattleCharacter bc)
        {
            // Monsters always keep their FieldView; only venturers can get a wider view.
            int view = bc.FieldView;
            int count = 0;

            //モンスターじゃないなら壁の割合を見て視野を決める
            if (!bc.IsMonster())
            {
                // The whole floor is scanned on every call for a venturer, so the cost grows with
                // floor width × height each time it moves.
                for (int i = 0; i < this.GetFloorMaxX(bc.Floor); i++)
                {
                    for (int j = 0; j < this.GetFloorMaxY(bc.Floor); j++)
                    {
                        if (this.GetFloorPart(bc.Floor, i, j) == MainConst.B_WALL)
                        {
                            count++;
                        }
                    }
                }

                // Integer percentage of walls: a 20x20 floor with 30 walls gives 3000/400 = 7,
                // under 10, so view becomes MaxX/2 = 10; 40 walls gives 10 and keeps FieldView.
                if (count * 100 / (this.GetFloorMaxX(bc.Floor) * this.GetFloorMaxY(bc.Floor)) < 10)
                {
                    view = this.GetFloorMaxX(bc.Floor) / 2;
                }

            }

            return view;
        }
    }
}
