using System;
using System.Collections.Generic;

namespace Battle {
    /**
             * スキルリスト
             * IDと"できごと"の対応表
             */
    public class SkillList {

        /**
             * スキル生成メソッド
             */
        static SkillBase.CreateFunc CF_S001 = Skill_NA_0001.Automatic.Create;
        /// <summary>
        /// Each field holds the Create method of one skill class. The number in a field name only
        /// names the field and is not the skill's ID or index; which card and position a creator
        /// serves is set by the table below.
        /// </summary>
        static SkillBase.CreateFunc CF_S002 = Skill_NA_0001.Evolution.Create;
        static SkillBase.CreateFunc CF_S003 = Skill_NA_0002.Automatic.Create;
        static SkillBase.CreateFunc CF_S004 = Skill_NA_0002.Activated.Create;
        static SkillBase.CreateFunc CF_S007 = Skill_NA_0005.Automatic.Create;
        static SkillBase.CreateFunc CF_S008 = Skill_NA_0005.Evolution.Create;
        static SkillBase.CreateFunc CF_S009 = Skill_NA_0006.Automatic.Create;
        static SkillBase.CreateFunc CF_S010 = Skill_NA_0006.AutomaticCounterBlocker.Create;
        static SkillBase.CreateFunc CF_S011 = Skill_NA_0007.Upgrade.Create;
        static SkillBase.CreateFunc CF_S012 = Skill_NA_0007.TripleStrike.Create;
        static SkillBase.CreateFunc CF_S013 = Skill_NA_0007.Automatic.Create;
        static SkillBase.CreateFunc CF_S014 = Skill_NA_0009.Automatic.Create;


        static SkillBase.CreateFunc CF_S015 = Skill_NA_0014.Upgrade.Create;
        static SkillBase.CreateFunc CF_S016 = Skill_NA_0014.DoubleStrike.Create;
        static SkillBase.CreateFunc CF_S017 = Skill_NA_0014.Automatic.Create;

        static SkillBase.CreateFunc CF_S018 = Skill_NA_0017.Upgrade.Create;
        static SkillBase.CreateFunc CF_S019 = Skill_NA_0017.DoubleStrike.Create;
        static SkillBase.CreateFunc CF_S020 = Skill_NA_0017.Automatic.Create;
        static SkillBase.CreateFunc CF_S021 = Skill_NA_0018.Automatic.Create;
        static SkillBase.CreateFunc CF_S022 = Skill_NA_0020.Upgrade.Create;
        static SkillBase.CreateFunc CF_S023 = Skill_NA_0020.DoubleStrike.Create;
        static SkillBase.CreateFunc CF_S024 = Skill_NA_0022.Eternity.Create;
        static SkillBase.CreateFunc CF_S025 = Skill_NA_0023.Blocker.Create;

        static SkillBase.CreateFunc CF_S026 = Skill_NA_0025.Blocker.Create;
        static SkillBase.CreateFunc CF_S027 = Skill_NA_0027.Eternity.Create;


        static SkillBase.CreateFunc CF_S028 = Skill_NA_0034.Automatic.Create;
        static SkillBase.CreateFunc CF_S029 = Skill_NA_0034.Evolution.Create;
        static SkillBase.CreateFunc CF_S030 = Skill_NA_0035.Automatic.Create;
        static SkillBase.CreateFunc CF_S031 = Skill_NA_0035.Activated.Create;

        static SkillBase.CreateFunc CF_S032 = Skill_NA_0041.Place.Create;
        static SkillBase.CreateFunc CF_S033 = Skill_NA_0042.Attack.Create;
        static SkillBase.CreateFunc CF_S034 = Skill_NA_0045.Critical.Create;

        static SkillBase.CreateFunc CF_S035 = Skill_NA_0048.Place.Create;
        static SkillBase.CreateFunc CF_S036 = Skill_NA_0050.Attack.Create;
        static SkillBase.CreateFunc CF_S037 = Skill_NA_0050.Place.Create;

        static SkillBase.CreateFunc CF_S038 = Skill_NA_0051.QuadrupleStrike.Create;
        static SkillBase.CreateFunc CF_S039 = Skill_NA_0051.Eternity.Create;
        static SkillBase.CreateFunc CF_S040 = Skill_NA_0051.Automatic.Create;
        static SkillBase.CreateFunc CF_S041 = Skill_NA_0052.Place.Create;
        static SkillBase.CreateFunc CF_S042 = Skill_NA_0054.Blocker.Create;
        static SkillBase.CreateFunc CF_S043 = Skill_NA_0058.Blocker.Create;


        static SkillBase.CreateFunc CF_S044 = Skill_NA_0062.ExtraActivated.Create;
        static SkillBase.CreateFunc CF_S045 = Skill_NA_0063.CounterAttack.Create;

        static SkillBase.CreateFunc CF_S046 = Skill_NA_0066.Eternity.Create;
        static SkillBase.CreateFunc CF_S047 = Skill_NA_0066.Automatic.Create;
        static SkillBase.CreateFunc CF_S048 = Skill_NA_0066.Evolution.Create;
        static SkillBase.CreateFunc CF_S049 = Skill_NA_0073.Blocker.Create;

        static SkillBase.CreateFunc CF_S050 = Skill_NA_0084.Upgrade.Create;
        static SkillBase.CreateFunc CF_S051 = Skill_NA_0084.DoubleStrike.Create;
        static SkillBase.CreateFunc CF_S052 = Skill_NA_0084.Automatic.Create;
        static SkillBase.CreateFunc CF_S053 = Skill_NA_0086.Upgrade.Create;
        static SkillBase.CreateFunc CF_S054 = Skill_NA_0086.DoubleStrike.Create;
        static SkillBase.CreateFunc CF_S055 = Skill_NA_0086.Automatic.Create;
        static SkillBase.CreateFunc CF_S056 = Skill_NA_0087.TripleStrike.Create;

        static SkillBase.CreateFunc CF_S057 = Skill_NA_0095.Activated.Create;
        static SkillBase.CreateFunc CF_S058 = Skill_NA_0095.Evolution.Create;

        static SkillBase.CreateFunc CF_S059 = Skill_NA_0096.Activated.Create;
        static SkillBase.CreateFunc CF_S060 = Skill_NA_0096.Automatic.Create;

        static SkillBase.CreateFunc CF_S061 = Skill_NA_0103.Blocker.Create;
        static SkillBase.CreateFunc CF_S062 = Skill_NA_0103.TripleStrike.Create;
        static SkillBase.CreateFunc CF_S063 = Skill_NA_0103.Automatic.Create;

        static SkillBase.CreateFunc CF_S064 = Skill_NA_0105.Automatic.Create;
        static SkillBase.CreateFunc CF_S065 = Skill_NA_0108.Blocker.Create;
        static SkillBase.CreateFunc CF_S066 = Skill_NA_0108.Activated.Create;

        static SkillBase.CreateFunc CF_S067 = Skill_NA_0109.Eternity.Create;
        static SkillBase.CreateFunc CF_S068 = Skill_NA_0110.DoubleStrike.Create;
        static SkillBase.CreateFunc CF_S069 = Skill_NA_0110.Automatic.Create;
        static SkillBase.CreateFunc CF_S070 = Skill_NA_0111.Automatic.Create;
        static SkillBase.CreateFunc CF_S071 = Skill_NA_0112.Eternity.Create;
        static SkillBase.CreateFunc CF_S072 = Skill_NA_0113.Automatic.Create;

        static SkillBase.CreateFunc CF_S073 = Skill_NA_0121.Blocker.Create;
        static SkillBase.CreateFunc CF_S074 = Skill_NA_0122.CounterAttack.Create;

        static SkillBase.CreateFunc CF_S075 = Skill_NA_0127.Attack.Create;
        static SkillBase.CreateFunc CF_S076 = Skill_NA_0127.Evolution.Create;
        static SkillBase.CreateFunc CF_S077 = Skill_NA_0128.Eternity.Create;
        static SkillBase.CreateFunc CF_S078 = Skill_NA_0128.Attack.Create;

        static SkillBase.CreateFunc CF_S079 = Skill_NA_0129.Upgrade.Create;
        static SkillBase.CreateFunc CF_S080 = Skill_NA_0129.Attack.Create;
        static SkillBase.CreateFunc CF_S081 = Skill_NA_0129.Place.Create;

        static SkillBase.CreateFunc CF_S082 = Skill_NA_0130.Upgrade.Create;
        static SkillBase.CreateFunc CF_S083 = Skill_NA_0130.Attack.Create;
        static SkillBase.CreateFunc CF_S084 = Skill_NA_0130.Automatic.Create;
        static SkillBase.CreateFunc CF_S085 = Skill_NA_0131.Upgrade.Create;
        static SkillBase.CreateFunc CF_S086 = Skill_NA_0131.Place.Create;
        static SkillBase.CreateFunc CF_S087 = Skill_NA_0132.Upgrade.Create;
        static SkillBase.CreateFunc CF_S088 = Skill_NA_0132.Attack.Create;
        static SkillBase.CreateFunc CF_S089 = Skill_NA_0132.Place.Create;

        /// <summary>
        /// These three reuse the same creators as the fields just above them, so any card that
        /// lists them builds the same skill classes.
        /// </summary>
        static SkillBase.CreateFunc CF_S090 = Skill_NA_0132.Upgrade.Create;
        static SkillBase.CreateFunc CF_S091 = Skill_NA_0132.Attack.Create;
        static SkillBase.CreateFunc CF_S092 = Skill_NA_0132.Place.Create;
        static SkillBase.CreateFunc CF_S093 = Skill_NA_0134.Activated.Create;



        static SkillBase.CreateFunc CF_S094 = Skill_NA_0134.Evolution.Create;
        static SkillBase.CreateFunc CF_S095 = Skill_NA_0135.Eternity.Create;
        static SkillBase.CreateFunc CF_S096 = Skill_NA_0135.Automatic.Create;
        static SkillBase.CreateFunc CF_S097 = Skill_NA_0135.Activated.Create;


        static SkillBase.CreateFunc CF_S098 = Skill_NA_0136.Critical.Create;
        static SkillBase.CreateFunc CF_S099 = Skill_NA_0136.Activated.Create;
        /// <summary>
        /// This field and CF_S101 repeat the creators of the two fields before them.
        /// </summary>
        static SkillBase.CreateFunc CF_S100 = Skill_NA_0136.Critical.Create;
        static SkillBase.CreateFunc CF_S101 = Skill_NA_0136.Activated.Create;

        static SkillBase.CreateFunc CF_S102 = Skill_NA_0138.Critical.Create;
        static SkillBase.CreateFunc CF_S103 = Skill_NA_0138.Automatic.Create;
        static SkillBase.CreateFunc CF_S104 = Skill_NA_0139.Eternity.Create;
        static SkillBase.CreateFunc CF_S105 = Skill_NA_0139.Automatic.Create;

        static SkillBase.CreateFunc CF_S106 = Skill_NA_0140.Place.Create;
        static SkillBase.CreateFunc CF_S107 = Skill_NA_0140.Activated.Create;
        static SkillBase.CreateFunc CF_S108 = Skill_NA_0141.Activated.Create;
        static SkillBase.CreateFunc CF_S109 = Skill_NA_0142.Eternity.Create;
        static SkillBase.CreateFunc CF_S110 = Skill_NA_0142.Place.Create;
        static SkillBase.CreateFunc CF_S111 = Skill_NA_0142.Activated.Create;
        static SkillBase.CreateFunc CF_S112 = Skill_NA_0143.Blocker.Create;
        static SkillBase.CreateFunc CF_S113 = Skill_NA_0143.Eternity.Create;
        static SkillBase.CreateFunc CF_S114 = Skill_NA_0144.Place.Create;
        static SkillBase.CreateFunc CF_S115 = Skill_NA_0144.Automatic.Create;
        static SkillBase.CreateFunc CF_S116 = Skill_NA_0145.Place.Create;

        static SkillBase.CreateFunc CF_S117 = Skill_NA_0146.Activated.Create;
        static SkillBase.CreateFunc CF_S118 = Skill_NA_0146.Automatic.Create;

        static SkillBase.CreateFunc CF_S119 = Skill_NA_0147.Place.Create;
        static SkillBase.CreateFunc CF_S120 = Skill_NA_0147.Automatic.Create;
        static SkillBase.CreateFunc CF_S121 = Skill_NA_0148.Place.Create;
        static SkillBase.CreateFunc CF_S122 = Skill_NA_0148.Automatic.Create;
        static SkillBase.CreateFunc CF_S123 = Skill_NA_0149.Activated.Create;

        static SkillBase.CreateFunc CF_S124 = Skill_NA_0150.ExtraActivated.Create;
        static SkillBase.CreateFunc CF_S125 = Skill_NA_0150.Activated.Create;
        static SkillBase.CreateFunc CF_S126 = Skill_NA_0151.CounterAttack.Create;

        static SkillBase.CreateFunc CF_S127 = Skill_NA_0123.CounterPlace.Create;

        static SkillBase.CreateFunc CF_S128 = Skill_NA_0125.ExtraActivated.Create;

        static SkillBase.CreateFunc CF_S129 = Skill_NA_0152.Activated.Create;
        static SkillBase.CreateFunc CF_S130 = Skill_NA_0152.Evolution.Create;

        static SkillBase.CreateFunc CF_S131 = Skill_NA_0153.Automatic.Create;
        static SkillBase.CreateFunc CF_S132 = Skill_NA_0153.Activated.Create;
        static SkillBase.CreateFunc CF_S133 = Skill_NA_0154.Place.Create;
        static SkillBase.CreateFunc CF_S134 = Skill_NA_0154.Activated.Create;
        static SkillBase.CreateFunc CF_S135 = Skill_NA_0154.Automatic.Create;

        static SkillBase.CreateFunc CF_S136 = Skill_NA_0155.Place.Create;
        static SkillBase.CreateFunc CF_S137 = Skill_NA_0155.Activated.Create;
        static SkillBase.CreateFunc CF_S138 = Skill_NA_0155.Automatic.Create;

        static SkillBase.CreateFunc CF_S139 = Skill_NA_0156.Place.Create;

        static SkillBase.CreateFunc CF_S140 = Skill_NA_0157.Activated.Create;
        static SkillBase.CreateFunc CF_S141 = Skill_NA_0157.Activated_2.Create;
        static SkillBase.CreateFunc CF_S142 = Skill_NA_0157.Automatic.Create;

        static SkillBase.CreateFunc CF_S143 = Skill_NA_0158.Place.Create;
        static SkillBase.CreateFunc CF_S144 = Skill_NA_0158.Activated.Create;
        static SkillBase.CreateFunc CF_S145 = Skill_NA_0158.Automatic.Create;

        static SkillBase.CreateFunc CF_S146 = Skill_NA_0159.Place.Create;


        static SkillBase.CreateFunc CF_S147 = Skill_NA_0160.Union.Create;
        static SkillBase.CreateFunc CF_S148 = Skill_NA_0160.Eternity.Create;
        static SkillBase.CreateFunc CF_S149 = Skill_NA_0160.Place.Create;
        static SkillBase.CreateFunc CF_S150 = Skill_NA_0160.Activated.Create;

        static SkillBase.CreateFunc CF_S151 = Skill_NA_0161.Union.Create;
        static SkillBase.CreateFunc CF_S152 = Skill_NA_0161.Place.Create;
        static SkillBase.CreateFunc CF_S153 = Skill_NA_0161.Activated.Create;

        static SkillBase.CreateFunc CF_S154 = Skill_NA_0162.Upgrade_EX.Create;
        static SkillBase.CreateFunc CF_S155 = Skill_NA_0162.Attack.Create;
        static SkillBase.CreateFunc CF_S156 = Skill_NA_0162.Eternity.Create;
        static SkillBase.CreateFunc CF_S157 = Skill_NA_0162.Automatic.Create;
        static SkillBase.CreateFunc CF_S158 = Skill_NA_0162.Attack_2.Create;

        static SkillBase.CreateFunc CF_S159 = Skill_NA_0163.Attack.Create;
        static SkillBase.CreateFunc CF_S160 = Skill_NA_0163.Union.Create;
        static SkillBase.CreateFunc CF_S161 = Skill_NA_0163.Eternity.Create;
        static SkillBase.CreateFunc CF_S162 = Skill_NA_0163.Attack_2.Create;
        static SkillBase.CreateFunc CF_S163 = Skill_NA_0164.CounterAttack.Create;
        static SkillBase.CreateFunc CF_S164 = Skill_NA_0164.Eternity.Create;

        static SkillBase.CreateFunc CF_S165 = Skill_NA_0165.Union.Create;
        static SkillBase.CreateFunc CF_S166 = Skill_NA_0165.Barria.Create;
        static SkillBase.CreateFunc CF_S167 = Skill_NA_0165.Automatic.Create;
        static SkillBase.CreateFunc CF_S168 = Skill_NA_0165.Activated.Create;
        static SkillBase.CreateFunc CF_S169 = Skill_NA_0166.Blocker.Create;
        static SkillBase.CreateFunc CF_S170 = Skill_NA_0166.Eternity.Create;

        static SkillBase.CreateFunc CF_S171 = Skill_NA_0167.Eternity.Create;
        static SkillBase.CreateFunc CF_S172 = Skill_NA_0167.Automatic.Create;
        static SkillBase.CreateFunc CF_S173 = Skill_NA_0168.Automatic.Create;
        static SkillBase.CreateFunc CF_S174 = Skill_NA_0168.Activated.Create;
        static SkillBase.CreateFunc CF_S175 = Skill_NA_0168.Evolution.Create;

        static SkillBase.CreateFunc CF_S176 = Skill_NA_0169.Activated.Create;
        static SkillBase.CreateFunc CF_S177 = Skill_NA_0170.Automatic.Create;
        static SkillBase.CreateFunc CF_S178 = Skill_NA_0171.Activated.Create;

        static SkillBase.CreateFunc CF_S179 = Skill_NA_0173.Arrival.Create;
        static SkillBase.CreateFunc CF_S180 = Skill_NA_0173.EnergyRest.Create;
        static SkillBase.CreateFunc CF_S181 = Skill_NA_0173.Eternity.Create;
        static SkillBase.CreateFunc CF_S182 = Skill_NA_0173.Activated.Create;

        static SkillBase.CreateFunc CF_S183 = Skill_NA_0174.ExtraActivated.Create;
        static SkillBase.CreateFunc CF_S184 = Skill_NA_0174.EnergyRest.Create;
        static SkillBase.CreateFunc CF_S185 = Skill_NA_0174.Automatic.Create;
        static SkillBase.CreateFunc CF_S186 = Skill_NA_0174.Automatic2.Create;

        static SkillBase.CreateFunc CF_S188 = Skill_NA_0175.CounterAttack.Create;

        static SkillBase.CreateFunc CF_S189 = Skill_NA_0176.Critical.Create;

        static SkillBase.CreateFunc CF_S190 = Skill_NA_0177.Place.Create;
        static SkillBase.CreateFunc CF_S191 = Skill_NA_0178.Place.Create;
        static SkillBase.CreateFunc CF_S192 = Skill_NA_0179.Automatic.Create;

        static SkillBase.CreateFunc CF_S193 = Skill_NA_0181.Eternity.Create;
        static SkillBase.CreateFunc CF_S194 = Skill_NA_0181.Automatic.Create;

        static SkillBase.CreateFunc CF_S195 = Skill_NA_0182.Place.Create;
        static SkillBase.CreateFunc CF_S196 = Skill_NA_0182.Automatic.Create;

        static SkillBase.CreateFunc CF_S197 = Skill_NA_0183.CounterPlace.Create;

        // 番号のスキル(Skill_NNNN)：カードのSysIDはスキルの番号
        static SkillBase.CreateFunc CF_S198 = Skill_0003.Attack.Create;
        static SkillBase.CreateFunc CF_S199 = Skill_0003.Strike.Create;
        static SkillBase.CreateFunc CF_S200 = Skill_0003.Evolution.Create;

        static SkillBase.CreateFunc CF_S201 = Skill_0004.Attack.Create;
        static SkillBase.CreateFunc CF_S202 = Skill_0004.Eternity.Create;

        static SkillBase.CreateFunc CF_S203 = Skill_0008.Place.Create;

        static SkillBase.CreateFunc CF_S204 = Skill_0015.Automatic.Create;

        static SkillBase.CreateFunc CF_S205 = Skill_0021.Place.Create;

        static SkillBase.CreateFunc CF_S206 = Skill_0026.Attack.Create;
        static SkillBase.CreateFunc CF_S207 = Skill_0026.Pressure.Create;
        static SkillBase.CreateFunc CF_S208 = Skill_0026.Evolution.Create;

        static SkillBase.CreateFunc CF_S209 = Skill_0028.Attack.Create;
        static SkillBase.CreateFunc CF_S210 = Skill_0028.Strike.Create;
        static SkillBase.CreateFunc CF_S211 = Skill_0028.Evolution.Create;

        static SkillBase.CreateFunc CF_S212 = Skill_0029.Attack.Create;
        static SkillBase.CreateFunc CF_S213 = Skill_0029.Strike.Create;

        static SkillBase.CreateFunc CF_S214 = Skill_0030.Eternity.Create;
        static SkillBase.CreateFunc CF_S215 = Skill_0030.Pressure.Create;

        static SkillBase.CreateFunc CF_S216 = Skill_0031.Attack.Create;

        static SkillBase.CreateFunc CF_S217 = Skill_0033.Place.Create;

        static SkillBase.CreateFunc CF_S218 = Skill_0053.Attack.Create;
        static SkillBase.CreateFunc CF_S219 = Skill_0053.Evolution.Create;
        static SkillBase.CreateFunc CF_S220 = Skill_0053.Strike.Create;

        static SkillBase.CreateFunc CF_S221 = Skill_0055.Attack.Create;
        static SkillBase.CreateFunc CF_S222 = Skill_0055.Activated.Create;
        static SkillBase.CreateFunc CF_S223 = Skill_0055.Evolution.Create;

        static SkillBase.CreateFunc CF_S224 = Skill_0056.Attack.Create;
        static SkillBase.CreateFunc CF_S225 = Skill_0056.Automatic.Create;

        static SkillBase.CreateFunc CF_S226 = Skill_0057.Attack.Create;

        static SkillBase.CreateFunc CF_S227 = Skill_0059.Place.Create;

        static SkillBase.CreateFunc CF_S228 = Skill_0060.Activated.Create;

        static SkillBase.CreateFunc CF_S229 = Skill_0061.Activated.Create;

        static SkillBase.CreateFunc CF_S230 = Skill_0074.Eternity.Create;

        static SkillBase.CreateFunc CF_S231 = Skill_0078.Eternity.Create;

        static SkillBase.CreateFunc CF_S232 = Skill_0082.Attack.Create;
        static SkillBase.CreateFunc CF_S233 = Skill_0082.Evolution.Create;

        static SkillBase.CreateFunc CF_S234 = Skill_0083.Attack.Create;
        static SkillBase.CreateFunc CF_S235 = Skill_0083.Eternity.Create;

        static SkillBase.CreateFunc CF_S236 = Skill_0085.Activated.Create;
        static SkillBase.CreateFunc CF_S237 = Skill_0085.CounterAttack.Create;

        static SkillBase.CreateFunc CF_S238 = Skill_0093.Activated.Create;

        static SkillBase.CreateFunc CF_S239 = Skill_0098.Attack.Create;
        static SkillBase.CreateFunc CF_S240 = Skill_0098.Evolution.Create;

        static SkillBase.CreateFunc CF_S241 = Skill_0099.Attack.Create;

        static SkillBase.CreateFunc CF_S242 = Skill_0100.Attack.Create;
        static SkillBase.CreateFunc CF_S243 = Skill_0100.Evolution.Create;
        static SkillBase.CreateFunc CF_S244 = Skill_0100.Break.Create;

        static SkillBase.CreateFunc CF_S245 = Skill_0101.Attack.Create;
        static SkillBase.CreateFunc CF_S246 = Skill_0101.Break.Create;

        static SkillBase.CreateFunc CF_S247 = Skill_0102.Attack.Create;
        static SkillBase.CreateFunc CF_S248 = Skill_0102.Activated.Create;
        static SkillBase.CreateFunc CF_S249 = Skill_0102.Evolution.Create;

        static SkillBase.CreateFunc CF_S250 = Skill_0104.Attack.Create;
        static SkillBase.CreateFunc CF_S251 = Skill_0104.Activated.Create;
        static SkillBase.CreateFunc CF_S252 = Skill_0104.Evolution.Create;

        static SkillBase.CreateFunc CF_S253 = Skill_0106.Attack.Create;
        static SkillBase.CreateFunc CF_S254 = Skill_0106.Activated.Create;
        static SkillBase.CreateFunc CF_S255 = Skill_0106.Evolution.Create;

        static SkillBase.CreateFunc CF_S256 = Skill_0107.Activated.Create;
        static SkillBase.CreateFunc CF_S257 = Skill_0107.Attack.Create;
        static SkillBase.CreateFunc CF_S258 = Skill_0107.Automatic.Create;

        static SkillBase.CreateFunc CF_S259 = Skill_0114.Activated.Create;

        static SkillBase.CreateFunc CF_S260 = Skill_0115.Attack.Create;
        static SkillBase.CreateFunc CF_S261 = Skill_0115.Activated.Create;
        static SkillBase.CreateFunc CF_S262 = Skill_0115.Evolution.Create;

        static SkillBase.CreateFunc CF_S263 = Skill_0116.Activated.Create;
        static SkillBase.CreateFunc CF_S264 = Skill_0116.Eternity.Create;

        static SkillBase.CreateFunc CF_S265 = Skill_0117.Activated.Create;

        static SkillBase.CreateFunc CF_S266 = Skill_0118.Place.Create;

        static SkillBase.CreateFunc CF_S267 = Skill_0124.Activated.Create;
        static SkillBase.CreateFunc CF_S268 = Skill_0124.Attack.Create;
        static SkillBase.CreateFunc CF_S269 = Skill_0124.Evolution.Create;

        static SkillBase.CreateFunc CF_S270 = Skill_0126.Attack.Create;
        static SkillBase.CreateFunc CF_S271 = Skill_0126.Evolution.Create;
        static SkillBase.CreateFunc CF_S272 = Skill_0126.Strike.Create;

        static SkillBase.CreateFunc CF_S273 = Skill_0201.Attack.Create;
        static SkillBase.CreateFunc CF_S274 = Skill_0201.Activated.Create;
        static SkillBase.CreateFunc CF_S275 = Skill_0201.Evolution.Create;

        static SkillBase.CreateFunc CF_S276 = Skill_0202.Attack.Create;
        static SkillBase.CreateFunc CF_S277 = Skill_0202.Eternity.Create;
        static SkillBase.CreateFunc CF_S278 = Skill_0202.Activated.Create;

        static SkillBase.CreateFunc CF_S279 = Skill_0203.Attack.Create;
        static SkillBase.CreateFunc CF_S280 = Skill_0203.Eternity.Create;
        static SkillBase.CreateFunc CF_S281 = Skill_0203.Evolution.Create;

        static SkillBase.CreateFunc CF_S282 = Skill_0204.Attack.Create;
        static SkillBase.CreateFunc CF_S283 = Skill_0204.Eternity.Create;

        static SkillBase.CreateFunc CF_S284 = Skill_0207.Eternity.Create;

        static SkillBase.CreateFunc CF_S285 = Skill_0209.Activated.Create;

        static SkillBase.CreateFunc CF_S286 = Skill_0216.Place.Create;

        static SkillBase.CreateFunc CF_S287 = Skill_0221.Attack.Create;

        static SkillBase.CreateFunc CF_S288 = Skill_0224.Activated.Create;

        static SkillBase.CreateFunc CF_S289 = Skill_0225.Activated.Create;

        static SkillBase.CreateFunc CF_S290 = Skill_0226.Attack.Create;
        static SkillBase.CreateFunc CF_S291 = Skill_0226.Evolution.Create;

        static SkillBase.CreateFunc CF_S292 = Skill_0227.Attack.Create;
        static SkillBase.CreateFunc CF_S293 = Skill_0227.Activated_Main.Create;
        static SkillBase.CreateFunc CF_S294 = Skill_0227.Activated_Battle.Create;

        static SkillBase.CreateFunc CF_S295 = Skill_0228.Activated.Create;
        static SkillBase.CreateFunc CF_S296 = Skill_0228.Attack.Create;
        static SkillBase.CreateFunc CF_S297 = Skill_0228.Evolution.Create;

        static SkillBase.CreateFunc CF_S298 = Skill_0229.Activated.Create;
        static SkillBase.CreateFunc CF_S299 = Skill_0229.Attack.Create;

        static SkillBase.CreateFunc CF_S300 = Skill_0230.Attack.Create;
        static SkillBase.CreateFunc CF_S301 = Skill_0230.Automatic.Create;
        static SkillBase.CreateFunc CF_S302 = Skill_0230.Evolution.Create;

        static SkillBase.CreateFunc CF_S303 = Skill_0231.Attack.Create;
        static SkillBase.CreateFunc CF_S304 = Skill_0231.Activated.Create;

        static SkillBase.CreateFunc CF_S305 = Skill_0232.Attack.Create;
        static SkillBase.CreateFunc CF_S306 = Skill_0232.Strike.Create;
        static SkillBase.CreateFunc CF_S307 = Skill_0232.Evolution.Create;

        static SkillBase.CreateFunc CF_S308 = Skill_0233.Attack.Create;
        static SkillBase.CreateFunc CF_S309 = Skill_0233.Automatic.Create;

        static SkillBase.CreateFunc CF_S310 = Skill_0234.Attack.Create;

        static SkillBase.CreateFunc CF_S311 = Skill_0235.Attack.Create;

        static SkillBase.CreateFunc CF_S312 = Skill_0236.Activated.Create;

        static SkillBase.CreateFunc CF_S313 = Skill_0237.Place.Create;

        static SkillBase.CreateFunc CF_S314 = Skill_0240.Place.Create;

        static SkillBase.CreateFunc CF_S315 = Skill_0244.Attack.Create;

        static SkillBase.CreateFunc CF_S316 = Skill_0247.Activated.Create;

        static SkillBase.CreateFunc CF_S317 = Skill_0249.Activated.Create;

        static SkillBase.CreateFunc CF_S318 = Skill_0253.Attack.Create;
        static SkillBase.CreateFunc CF_S319 = Skill_0253.Automatic.Create;

        static SkillBase.CreateFunc CF_S320 = Skill_0256.Attack.Create;
        static SkillBase.CreateFunc CF_S321 = Skill_0256.Activated.Create;
        static SkillBase.CreateFunc CF_S322 = Skill_0256.Evolution.Create;

        static SkillBase.CreateFunc CF_S323 = Skill_0257.Activated.Create;
        static SkillBase.CreateFunc CF_S324 = Skill_0257.Attack.Create;

        static SkillBase.CreateFunc CF_S325 = Skill_0258.Attack.Create;
        static SkillBase.CreateFunc CF_S326 = Skill_0258.Eternity.Create;
        static SkillBase.CreateFunc CF_S327 = Skill_0258.Evolution.Create;

        static SkillBase.CreateFunc CF_S328 = Skill_0259.Eternity.Create;
        static SkillBase.CreateFunc CF_S329 = Skill_0259.Attack.Create;

        static SkillBase.CreateFunc CF_S330 = Skill_0260.Activated.Create;
        static SkillBase.CreateFunc CF_S331 = Skill_0260.Attack.Create;
        static SkillBase.CreateFunc CF_S332 = Skill_0260.Evolution.Create;

        static SkillBase.CreateFunc CF_S333 = Skill_0261.Attack.Create;
        static SkillBase.CreateFunc CF_S334 = Skill_0261.Automatic.Create;

        static SkillBase.CreateFunc CF_S335 = Skill_0262.Place.Create;

        static SkillBase.CreateFunc CF_S336 = Skill_0263.Activated.Create;

        static SkillBase.CreateFunc CF_S337 = Skill_0264.Place.Create;

        static SkillBase.CreateFunc CF_S338 = Skill_0273.Automatic.Create;

        static SkillBase.CreateFunc CF_S339 = Skill_0275.Place.Create;

        static SkillBase.CreateFunc CF_S340 = Skill_0280.Place.Create;

        static SkillBase.CreateFunc CF_S341 = Skill_0281.Activated.Create;

        static SkillBase.CreateFunc CF_S342 = Skill_0282.Activated.Create;

        static SkillBase.CreateFunc CF_S343 = Skill_0283.Activated.Create;

        static SkillBase.CreateFunc CF_S344 = Skill_0285.Activated.Create;

        static SkillBase.CreateFunc CF_S345 = Skill_0286.Activated.Create;
        static SkillBase.CreateFunc CF_S346 = Skill_0286.Attack.Create;
        static SkillBase.CreateFunc CF_S347 = Skill_0286.Evolution.Create;

        static SkillBase.CreateFunc CF_S348 = Skill_0287.Activated_Battle.Create;
        static SkillBase.CreateFunc CF_S349 = Skill_0287.Activated_Main.Create;
        static SkillBase.CreateFunc CF_S350 = Skill_0287.Attack.Create;

        static SkillBase.CreateFunc CF_S351 = Skill_0288.Attack.Create;
        static SkillBase.CreateFunc CF_S352 = Skill_0288.Strike.Create;
        static SkillBase.CreateFunc CF_S353 = Skill_0288.Evolution.Create;

        static SkillBase.CreateFunc CF_S354 = Skill_0289.Attack.Create;

        static SkillBase.CreateFunc CF_S355 = Skill_0290.Attack.Create;
        static SkillBase.CreateFunc CF_S356 = Skill_0290.Strike.Create;
        static SkillBase.CreateFunc CF_S357 = Skill_0290.Evolution.Create;

        static SkillBase.CreateFunc CF_S358 = Skill_0291.Attack.Create;
        static SkillBase.CreateFunc CF_S359 = Skill_0291.Eternity.Create;

        static SkillBase.CreateFunc CF_S360 = Skill_0292.Activated.Create;
        static SkillBase.CreateFunc CF_S361 = Skill_0292.Evolution.Create;
        static SkillBase.CreateFunc CF_S362 = Skill_0292.Attack.Create;

        static SkillBase.CreateFunc CF_S363 = Skill_0293.Attack.Create;
        static SkillBase.CreateFunc CF_S364 = Skill_0293.Activated.Create;

        static SkillBase.CreateFunc CF_S365 = Skill_0294.Attack.Create;
        static SkillBase.CreateFunc CF_S366 = Skill_0294.Strike.Create;
        static SkillBase.CreateFunc CF_S367 = Skill_0294.Evolution.Create;

        static SkillBase.CreateFunc CF_S368 = Skill_0295.Attack.Create;

        static SkillBase.CreateFunc CF_S369 = Skill_0296.Attack.Create;
        static SkillBase.CreateFunc CF_S370 = Skill_0296.Activated.Create;
        static SkillBase.CreateFunc CF_S371 = Skill_0296.Evolution.Create;

        static SkillBase.CreateFunc CF_S372 = Skill_0297.Attack.Create;
        static SkillBase.CreateFunc CF_S373 = Skill_0297.Eternity.Create;

        static SkillBase.CreateFunc CF_S374 = Skill_0298.Eternity.Create;
        static SkillBase.CreateFunc CF_S375 = Skill_0298.Activated.Create;

        static SkillBase.CreateFunc CF_S376 = Skill_0300.Activated.Create;

        static SkillBase.CreateFunc CF_S377 = Skill_0302.Eternity.Create;

        static SkillBase.CreateFunc CF_S378 = Skill_0304.Activated.Create;

        static SkillBase.CreateFunc CF_S379 = Skill_0306.Attack.Create;

        static SkillBase.CreateFunc CF_S380 = Skill_0307.Place.Create;

        static SkillBase.CreateFunc CF_S381 = Skill_0308.Activated.Create;

        static SkillBase.CreateFunc CF_S382 = Skill_0309.Activated.Create;

        static SkillBase.CreateFunc CF_S383 = Skill_0310.Activated.Create;

        static SkillBase.CreateFunc CF_S384 = Skill_0311.Break.Create;

        static SkillBase.CreateFunc CF_S385 = Skill_0316.Place.Create;

        static SkillBase.CreateFunc CF_S386 = Skill_0318.Place.Create;

        static SkillBase.CreateFunc CF_S387 = Skill_0320.Activated.Create;

        static SkillBase.CreateFunc CF_S388 = Skill_0322.Place.Create;

        static SkillBase.CreateFunc CF_S389 = Skill_0331.Activated.Create;

        static SkillBase.CreateFunc CF_S390 = Skill_0416.Attack.Create;
        static SkillBase.CreateFunc CF_S391 = Skill_0416.Automatic.Create;
        static SkillBase.CreateFunc CF_S392 = Skill_0416.Evolution.Create;

        static SkillBase.CreateFunc CF_S393 = Skill_0417.Activated.Create;
        static SkillBase.CreateFunc CF_S394 = Skill_0417.Attack.Create;
        static SkillBase.CreateFunc CF_S395 = Skill_0417.Automatic.Create;

        static SkillBase.CreateFunc CF_S396 = Skill_0418.Attack.Create;
        static SkillBase.CreateFunc CF_S397 = Skill_0418.Automatic.Create;
        static SkillBase.CreateFunc CF_S398 = Skill_0418.Evolution.Create;

        static SkillBase.CreateFunc CF_S399 = Skill_0419.Attack.Create;
        static SkillBase.CreateFunc CF_S400 = Skill_0419.Automatic.Create;

        static SkillBase.CreateFunc CF_S401 = Skill_0420.Attack.Create;
        static SkillBase.CreateFunc CF_S402 = Skill_0420.Automatic.Create;
        static SkillBase.CreateFunc CF_S403 = Skill_0420.Evolution.Create;

        static SkillBase.CreateFunc CF_S404 = Skill_0421.Activated.Create;
        static SkillBase.CreateFunc CF_S405 = Skill_0421.Attack.Create;
        static SkillBase.CreateFunc CF_S406 = Skill_0421.Automatic.Create;

        static SkillBase.CreateFunc CF_S407 = Skill_0422.Attack.Create;
        static SkillBase.CreateFunc CF_S408 = Skill_0422.Eternity.Create;
        static SkillBase.CreateFunc CF_S409 = Skill_0422.Evolution.Create;

        static SkillBase.CreateFunc CF_S410 = Skill_0423.Attack.Create;
        static SkillBase.CreateFunc CF_S411 = Skill_0423.Eternity.Create;

        static SkillBase.CreateFunc CF_S412 = Skill_0424.Place.Create;
        static SkillBase.CreateFunc CF_S413 = Skill_0424.Attack.Create;

        static SkillBase.CreateFunc CF_S414 = Skill_0425.Place.Create;

        static SkillBase.CreateFunc CF_S415 = Skill_0426.Automatic.Create;

        static SkillBase.CreateFunc CF_S416 = Skill_0427.Activated.Create;

        static SkillBase.CreateFunc CF_S417 = Skill_0428.Eternity1.Create;
        static SkillBase.CreateFunc CF_S418 = Skill_0428.Eternity2.Create;

        static SkillBase.CreateFunc CF_S419 = Skill_0429.Place.Create;

        static SkillBase.CreateFunc CF_S420 = Skill_0430.Automatic.Create;

        static SkillBase.CreateFunc CF_S421 = Skill_0431.Automatic.Create;
        static SkillBase.CreateFunc CF_S422 = Skill_0431.Eternity.Create;

        static SkillBase.CreateFunc CF_S423 = Skill_0432.Break.Create;

        static SkillBase.CreateFunc CF_S424 = Skill_0433.Break.Create;

        static SkillBase.CreateFunc CF_S425 = Skill_0434.Activated.Create;

        static SkillBase.CreateFunc CF_S426 = Skill_0438.Eternity.Create;
        static SkillBase.CreateFunc CF_S427 = Skill_0438.Activated.Create;

        static SkillBase.CreateFunc CF_S428 = Skill_0441.Activated.Create;

        static SkillBase.CreateFunc CF_S429 = Skill_0446.Activated.Create;

        static SkillBase.CreateFunc CF_S430 = Skill_0450.Attack.Create;
        static SkillBase.CreateFunc CF_S431 = Skill_0450.Activated.Create;
        static SkillBase.CreateFunc CF_S432 = Skill_0450.Eternity.Create;
        static SkillBase.CreateFunc CF_S433 = Skill_0450.Evolution.Create;

        static SkillBase.CreateFunc CF_S434 = Skill_0451.Automatic.Create;
        static SkillBase.CreateFunc CF_S435 = Skill_0451.Attack.Create;

        static SkillBase.CreateFunc CF_S436 = Skill_0452.Attack.Create;
        static SkillBase.CreateFunc CF_S437 = Skill_0452.Evolution.Create;

        static SkillBase.CreateFunc CF_S438 = Skill_0453.Attack.Create;
        static SkillBase.CreateFunc CF_S439 = Skill_0453.Automatic.Create;
        static SkillBase.CreateFunc CF_S440 = Skill_0453.Activated.Create;

        static SkillBase.CreateFunc CF_S441 = Skill_0454.Automatic.Create;
        static SkillBase.CreateFunc CF_S442 = Skill_0454.Attack.Create;
        static SkillBase.CreateFunc CF_S443 = Skill_0454.Evolution.Create;

        static SkillBase.CreateFunc CF_S444 = Skill_0455.Attack.Create;
        static SkillBase.CreateFunc CF_S445 = Skill_0455.Automatic.Create;
        static SkillBase.CreateFunc CF_S446 = Skill_0455.Eternity.Create;

        static SkillBase.CreateFunc CF_S447 = Skill_0456.Place.Create;
        static SkillBase.CreateFunc CF_S448 = Skill_0456.Pressure.Create;

        static SkillBase.CreateFunc CF_S449 = Skill_0458.Attack.Create;

        static SkillBase.CreateFunc CF_S450 = Skill_0460.Place.Create;

        static SkillBase.CreateFunc CF_S451 = Skill_0464.Activated.Create;

        static SkillBase.CreateFunc CF_S452 = Skill_0465.Activated.Create;

        static SkillBase.CreateFunc CF_S453 = Skill_0469.Attack.Create;

        static SkillBase.CreateFunc CF_S454 = Skill_0471.Place.Create;

        static SkillBase.CreateFunc CF_S455 = Skill_0475.Place.Create;

        static SkillBase.CreateFunc CF_S456 = Skill_0479.Attack.Create;
        static SkillBase.CreateFunc CF_S457 = Skill_0479.Evolution.Create;

        static SkillBase.CreateFunc CF_S458 = Skill_0480.Activated.Create;
        static SkillBase.CreateFunc CF_S459 = Skill_0480.Attack.Create;
        static SkillBase.CreateFunc CF_S460 = Skill_0480.Eternity.Create;

        static SkillBase.CreateFunc CF_S461 = Skill_0481.Activated.Create;
        static SkillBase.CreateFunc CF_S462 = Skill_0481.Attack.Create;
        static SkillBase.CreateFunc CF_S463 = Skill_0481.Evolution.Create;

        static SkillBase.CreateFunc CF_S464 = Skill_0482.Activated.Create;
        static SkillBase.CreateFunc CF_S465 = Skill_0482.Attack.Create;
        static SkillBase.CreateFunc CF_S466 = Skill_0482.Automatic.Create;

        static SkillBase.CreateFunc CF_S467 = Skill_0483.Attack.Create;
        static SkillBase.CreateFunc CF_S468 = Skill_0483.Automatic.Create;
        static SkillBase.CreateFunc CF_S469 = Skill_0483.Evolution.Create;

        static SkillBase.CreateFunc CF_S470 = Skill_0484.Attack.Create;
        static SkillBase.CreateFunc CF_S471 = Skill_0484.Automatic.Create;

        static SkillBase.CreateFunc CF_S472 = Skill_0485.Automatic.Create;
        static SkillBase.CreateFunc CF_S473 = Skill_0485.Eternity.Create;

        static SkillBase.CreateFunc CF_S474 = Skill_0486.Activated.Create;

        static SkillBase.CreateFunc CF_S475 = Skill_0487.Activated.Create;

        static SkillBase.CreateFunc CF_S476 = Skill_0489.Activated.Create;

        static SkillBase.CreateFunc CF_S477 = Skill_0498.Eternity.Create;

        static SkillBase.CreateFunc CF_S478 = Skill_0501.Break.Create;

        static SkillBase.CreateFunc CF_S479 = Skill_0504.Automatic.Create;

        static SkillBase.CreateFunc CF_S480 = Skill_0506.Automatic.Create;

        static SkillBase.CreateFunc CF_S481 = Skill_0508.Activated.Create;
        static SkillBase.CreateFunc CF_S482 = Skill_0508.Attack.Create;
        static SkillBase.CreateFunc CF_S483 = Skill_0508.Evolution.Create;

        static SkillBase.CreateFunc CF_S484 = Skill_0509.Activated_1.Create;
        static SkillBase.CreateFunc CF_S485 = Skill_0509.Activated_2.Create;

        static SkillBase.CreateFunc CF_S486 = Skill_0511.Activated_Battle.Create;
        static SkillBase.CreateFunc CF_S487 = Skill_0511.Activated_Main.Create;
        static SkillBase.CreateFunc CF_S488 = Skill_0511.Attack.Create;

        static SkillBase.CreateFunc CF_S489 = Skill_0512.Attack.Create;
        static SkillBase.CreateFunc CF_S490 = Skill_0512.Activated.Create;
        static SkillBase.CreateFunc CF_S491 = Skill_0512.Evolution.Create;

        static SkillBase.CreateFunc CF_S492 = Skill_0513.Attack.Create;
        static SkillBase.CreateFunc CF_S493 = Skill_0513.Activated.Create;

        static SkillBase.CreateFunc CF_S494 = Skill_0514.Place.Create;
        static SkillBase.CreateFunc CF_S495 = Skill_0514.Attack.Create;

        static SkillBase.CreateFunc CF_S496 = Skill_0515.Place.Create;

        static SkillBase.CreateFunc CF_S497 = Skill_0516.Activated.Create;

        static SkillBase.CreateFunc CF_S498 = Skill_0517.Attack.Create;

        static SkillBase.CreateFunc CF_S499 = Skill_0519.Activated.Create;

        static SkillBase.CreateFunc CF_S500 = Skill_0520.Place.Create;

        static SkillBase.CreateFunc CF_S501 = Skill_0522.Activated.Create;

        static SkillBase.CreateFunc CF_S502 = Skill_0523.Activated.Create;

        static SkillBase.CreateFunc CF_S503 = Skill_0528.Place.Create;

        static SkillBase.CreateFunc CF_S504 = Skill_0532.Break.Create;

        static SkillBase.CreateFunc CF_S505 = Skill_0533.Automatic.Create;

        static SkillBase.CreateFunc CF_S506 = Skill_0534.Activated.Create;

        static SkillBase.CreateFunc CF_S507 = Skill_0537.Attack.Create;
        static SkillBase.CreateFunc CF_S508 = Skill_0537.Evolution.Create;
        static SkillBase.CreateFunc CF_S509 = Skill_0537.Activated.Create;

        static SkillBase.CreateFunc CF_S510 = Skill_0538.Activated.Create;
        static SkillBase.CreateFunc CF_S511 = Skill_0538.Attack.Create;
        static SkillBase.CreateFunc CF_S512 = Skill_0538.Automatic.Create;

        static SkillBase.CreateFunc CF_S513 = Skill_0539.Attack.Create;
        static SkillBase.CreateFunc CF_S514 = Skill_0539.Automatic.Create;
        static SkillBase.CreateFunc CF_S515 = Skill_0539.Cooperation.Create;

        static SkillBase.CreateFunc CF_S516 = Skill_0540.Activated.Create;
        static SkillBase.CreateFunc CF_S517 = Skill_0540.Eternity.Create;
        static SkillBase.CreateFunc CF_S518 = Skill_0540.ResetCoop.Create;

        static SkillBase.CreateFunc CF_S519 = Skill_0541.Activated.Create;
        static SkillBase.CreateFunc CF_S520 = Skill_0541.Attack.Create;
        static SkillBase.CreateFunc CF_S521 = Skill_0541.Cooperation.Create;

        static SkillBase.CreateFunc CF_S522 = Skill_0542.Automatic.Create;
        static SkillBase.CreateFunc CF_S523 = Skill_0542.Activated.Create;
        static SkillBase.CreateFunc CF_S524 = Skill_0542.ResetCoop.Create;

        static SkillBase.CreateFunc CF_S525 = Skill_0544.Bullet.Create;

        static SkillBase.CreateFunc CF_S526 = Skill_0545.Place.Create;
        static SkillBase.CreateFunc CF_S527 = Skill_0545.Attack.Create;

        static SkillBase.CreateFunc CF_S528 = Skill_0546.Bullet.Create;

        static SkillBase.CreateFunc CF_S529 = Skill_0547.Eternity.Create;
        static SkillBase.CreateFunc CF_S530 = Skill_0547.Activated.Create;

        static SkillBase.CreateFunc CF_S531 = Skill_0549.Eternity.Create;
        static SkillBase.CreateFunc CF_S532 = Skill_0549.Attack.Create;

        static SkillBase.CreateFunc CF_S533 = Skill_0551.Bullet.Create;

        static SkillBase.CreateFunc CF_S534 = Skill_0553.Place.Create;

        static SkillBase.CreateFunc CF_S535 = Skill_0558.Attack.Create;
        static SkillBase.CreateFunc CF_S536 = Skill_0558.Automatic.Create;

        static SkillBase.CreateFunc CF_S537 = Skill_0559.Activated.Create;

        static SkillBase.CreateFunc CF_S538 = Skill_0560.Bullet.Create;

        static SkillBase.CreateFunc CF_S539 = Skill_0561.Place.Create;

        static SkillBase.CreateFunc CF_S540 = Skill_0562.Eternity.Create;
        static SkillBase.CreateFunc CF_S541 = Skill_0562.Bullet.Create;

        static SkillBase.CreateFunc CF_S542 = Skill_0563.Activated.Create;

        static SkillBase.CreateFunc CF_S543 = Skill_0564.Activated.Create;

        static SkillBase.CreateFunc CF_S544 = Skill_0565.Activated.Create;

        static SkillBase.CreateFunc CF_S545 = Skill_0568.Activated.Create;
        static SkillBase.CreateFunc CF_S546 = Skill_0568.Attack.Create;
        static SkillBase.CreateFunc CF_S547 = Skill_0568.Cooperation.Create;

        static SkillBase.CreateFunc CF_S548 = Skill_0569.Automatic.Create;
        static SkillBase.CreateFunc CF_S549 = Skill_0569.Activated.Create;
        static SkillBase.CreateFunc CF_S550 = Skill_0569.ResetCoop.Create;

        static SkillBase.CreateFunc CF_S551 = Skill_0570.Activated.Create;
        static SkillBase.CreateFunc CF_S552 = Skill_0570.Attack.Create;
        static SkillBase.CreateFunc CF_S553 = Skill_0570.Cooperation.Create;

        static SkillBase.CreateFunc CF_S554 = Skill_0571.Automatic.Create;
        static SkillBase.CreateFunc CF_S555 = Skill_0571.Activated.Create;
        static SkillBase.CreateFunc CF_S556 = Skill_0571.ResetCoop.Create;

        static SkillBase.CreateFunc CF_S557 = Skill_0572.Place.Create;
        static SkillBase.CreateFunc CF_S558 = Skill_0572.Attack.Create;

        static SkillBase.CreateFunc CF_S559 = Skill_0573.Bullet.Create;

        static SkillBase.CreateFunc CF_S560 = Skill_0576.Attack.Create;

        static SkillBase.CreateFunc CF_S561 = Skill_0577.Activated.Create;

        static SkillBase.CreateFunc CF_S562 = Skill_0580.Attack.Create;

        static SkillBase.CreateFunc CF_S563 = Skill_0581.Activated.Create;

        static SkillBase.CreateFunc CF_S564 = Skill_0586.Bullet.Create;

        static SkillBase.CreateFunc CF_S565 = Skill_0587.Attack.Create;
        static SkillBase.CreateFunc CF_S566 = Skill_0587.Place.Create;

        static SkillBase.CreateFunc CF_S567 = Skill_0589.Bullet.Create;

        static SkillBase.CreateFunc CF_S568 = Skill_0590.Bullet.Create;

        static SkillBase.CreateFunc CF_S569 = Skill_0591.Eternity.Create;
        static SkillBase.CreateFunc CF_S570 = Skill_0591.Cooperation.Create;
        static SkillBase.CreateFunc CF_S571 = Skill_0591.Attack.Create;

        static SkillBase.CreateFunc CF_S572 = Skill_0592.Automatic.Create;
        static SkillBase.CreateFunc CF_S573 = Skill_0592.Activated.Create;
        static SkillBase.CreateFunc CF_S574 = Skill_0592.ResetCoop.Create;

        static SkillBase.CreateFunc CF_S575 = Skill_0593.Activated.Create;
        static SkillBase.CreateFunc CF_S576 = Skill_0593.Attack.Create;
        static SkillBase.CreateFunc CF_S577 = Skill_0593.Cooperation.Create;

        static SkillBase.CreateFunc CF_S578 = Skill_0594.Automatic.Create;
        static SkillBase.CreateFunc CF_S579 = Skill_0594.Activated.Create;
        static SkillBase.CreateFunc CF_S580 = Skill_0594.ResetCoop.Create;

        static SkillBase.CreateFunc CF_S581 = Skill_0595.Attack.Create;
        static SkillBase.CreateFunc CF_S582 = Skill_0595.Automatic.Create;
        static SkillBase.CreateFunc CF_S583 = Skill_0595.Cooperation.Create;

        static SkillBase.CreateFunc CF_S584 = Skill_0596.Activated.Create;
        static SkillBase.CreateFunc CF_S585 = Skill_0596.Automatic.Create;
        static SkillBase.CreateFunc CF_S586 = Skill_0596.ResetCoop.Create;

        static SkillBase.CreateFunc CF_S587 = Skill_0597.Activated.Create;
        static SkillBase.CreateFunc CF_S588 = Skill_0597.Attack.Create;
        static SkillBase.CreateFunc CF_S589 = Skill_0597.Evolution.Create;

        static SkillBase.CreateFunc CF_S590 = Skill_0598.Activated.Create;
        static SkillBase.CreateFunc CF_S591 = Skill_0598.Attack.Create;

        static SkillBase.CreateFunc CF_S592 = Skill_0599.Activated.Create;
        static SkillBase.CreateFunc CF_S593 = Skill_0599.Attack.Create;
        static SkillBase.CreateFunc CF_S594 = Skill_0599.Evolution.Create;

        static SkillBase.CreateFunc CF_S595 = Skill_0600.Activated.Create;
        static SkillBase.CreateFunc CF_S596 = Skill_0600.Attack.Create;

        static SkillBase.CreateFunc CF_S597 = Skill_0601.Activated.Create;
        static SkillBase.CreateFunc CF_S598 = Skill_0601.Place.Create;

        static SkillBase.CreateFunc CF_S599 = Skill_0602.Activated.Create;

        static SkillBase.CreateFunc CF_S600 = Skill_0603.Break.Create;

        static SkillBase.CreateFunc CF_S601 = Skill_0604.Place.Create;

        static SkillBase.CreateFunc CF_S602 = Skill_0605.Attack.Create;
        static SkillBase.CreateFunc CF_S603 = Skill_0605.Eternity.Create;

        static SkillBase.CreateFunc CF_S604 = Skill_0609.Eternity.Create;
        static SkillBase.CreateFunc CF_S605 = Skill_0609.Place.Create;

        static SkillBase.CreateFunc CF_S606 = Skill_0610.Activated.Create;
        static SkillBase.CreateFunc CF_S607 = Skill_0610.Bullet.Create;

        static SkillBase.CreateFunc CF_S608 = Skill_0614.Bullet.Create;

        static SkillBase.CreateFunc CF_S609 = Skill_0615.Bullet.Create;

        static SkillBase.CreateFunc CF_S610 = Skill_0616.Bullet.Create;

        static SkillBase.CreateFunc CF_S611 = Skill_0618.Place.Create;
        static SkillBase.CreateFunc CF_S612 = Skill_0618.Activated.Create;

        static SkillBase.CreateFunc CF_S613 = Skill_0619.Activated.Create;

        static SkillBase.CreateFunc CF_S614 = Skill_0622.Activated.Create;
        static SkillBase.CreateFunc CF_S615 = Skill_0622.Attack.Create;
        static SkillBase.CreateFunc CF_S616 = Skill_0622.Cooperation.Create;

        static SkillBase.CreateFunc CF_S617 = Skill_0623.Activated.Create;
        static SkillBase.CreateFunc CF_S618 = Skill_0623.Automatic.Create;
        static SkillBase.CreateFunc CF_S619 = Skill_0623.ResetCoop.Create;

        static SkillBase.CreateFunc CF_S620 = Skill_0624.Activated.Create;
        static SkillBase.CreateFunc CF_S621 = Skill_0624.Attack.Create;
        static SkillBase.CreateFunc CF_S622 = Skill_0624.Cooperation.Create;

        static SkillBase.CreateFunc CF_S623 = Skill_0625.Automatic.Create;
        static SkillBase.CreateFunc CF_S624 = Skill_0625.Activated.Create;
        static SkillBase.CreateFunc CF_S625 = Skill_0625.ResetCoop.Create;

        static SkillBase.CreateFunc CF_S626 = Skill_0626.Eternity.Create;
        static SkillBase.CreateFunc CF_S627 = Skill_0626.Attack.Create;
        static SkillBase.CreateFunc CF_S628 = Skill_0626.Evolution.Create;

        static SkillBase.CreateFunc CF_S629 = Skill_0627.Attack.Create;
        static SkillBase.CreateFunc CF_S630 = Skill_0627.Activated.Create;

        static SkillBase.CreateFunc CF_S631 = Skill_0628.Automatic.Create;

        static SkillBase.CreateFunc CF_S632 = Skill_0629.Bullet.Create;

        static SkillBase.CreateFunc CF_S633 = Skill_0630.Bullet.Create;

        static SkillBase.CreateFunc CF_S634 = Skill_0633.Place.Create;

        static SkillBase.CreateFunc CF_S635 = Skill_0634.Bullet.Create;

        static SkillBase.CreateFunc CF_S636 = Skill_0635.Place.Create;

        static SkillBase.CreateFunc CF_S637 = Skill_0636.Automatic.Create;

        static SkillBase.CreateFunc CF_S638 = Skill_0639.Bullet.Create;

        static SkillBase.CreateFunc CF_S639 = Skill_0640.Place.Create;

        static SkillBase.CreateFunc CF_S640 = Skill_0642.Place.Create;

        static SkillBase.CreateFunc CF_S641 = Skill_0645.Automatic.Create;

        static SkillBase.CreateFunc CF_S642 = Skill_0646.Attack.Create;
        static SkillBase.CreateFunc CF_S643 = Skill_0646.Strike.Create;
        static SkillBase.CreateFunc CF_S644 = Skill_0646.Evolution.Create;

        static SkillBase.CreateFunc CF_S645 = Skill_0647.Activated.Create;
        static SkillBase.CreateFunc CF_S646 = Skill_0647.Attack.Create;
        static SkillBase.CreateFunc CF_S647 = Skill_0647.Activated_Battle.Create;

        static SkillBase.CreateFunc CF_S648 = Skill_0648.Attack.Create;
        static SkillBase.CreateFunc CF_S649 = Skill_0648.Eternity.Create;
        static SkillBase.CreateFunc CF_S650 = Skill_0648.Evolution.Create;

        static SkillBase.CreateFunc CF_S651 = Skill_0649.Activated.Create;
        static SkillBase.CreateFunc CF_S652 = Skill_0649.Attack.Create;

        static SkillBase.CreateFunc CF_S653 = Skill_0650.Attack.Create;
        static SkillBase.CreateFunc CF_S654 = Skill_0650.Barricade.Create;

        static SkillBase.CreateFunc CF_S655 = Skill_0651.Bullet.Create;
        static SkillBase.CreateFunc CF_S656 = Skill_0651.ReBattle.Create;

        static SkillBase.CreateFunc CF_S657 = Skill_0654.Attack.Create;

        static SkillBase.CreateFunc CF_S658 = Skill_0656.Attack.Create;
        static SkillBase.CreateFunc CF_S659 = Skill_0656.Eternity.Create;

        static SkillBase.CreateFunc CF_S660 = Skill_0657.Activated.Create;

        static SkillBase.CreateFunc CF_S661 = Skill_0658.Bullet.Create;
        static SkillBase.CreateFunc CF_S662 = Skill_0658.ReBattle.Create;

        static SkillBase.CreateFunc CF_S663 = Skill_0660.Attack.Create;
        static SkillBase.CreateFunc CF_S664 = Skill_0660.ReBattle.Create;

        static SkillBase.CreateFunc CF_S665 = Skill_0661.ReBattle.Create;

        static SkillBase.CreateFunc CF_S666 = Skill_0662.Bullet.Create;

        static SkillBase.CreateFunc CF_S667 = Skill_0663.Place.Create;

        static SkillBase.CreateFunc CF_S668 = Skill_0664.Barricade.Create;
        static SkillBase.CreateFunc CF_S669 = Skill_0664.Deffense.Create;

        static SkillBase.CreateFunc CF_S670 = Skill_0665.ExtraActivated.Create;

        static SkillBase.CreateFunc CF_S671 = Skill_0666.ExtraActivated.Create;

        static SkillBase.CreateFunc CF_S672 = Skill_0667.ExtraActivated.Create;

        static SkillBase.CreateFunc CF_S673 = Skill_0668.Attack.Create;
        static SkillBase.CreateFunc CF_S674 = Skill_0668.Activated.Create;
        static SkillBase.CreateFunc CF_S675 = Skill_0668.Evolution.Create;

        static SkillBase.CreateFunc CF_S676 = Skill_0669.Attack.Create;
        static SkillBase.CreateFunc CF_S677 = Skill_0669.Pressure.Create;

        static SkillBase.CreateFunc CF_S678 = Skill_0670.Attack.Create;
        static SkillBase.CreateFunc CF_S679 = Skill_0670.Activated.Create;
        static SkillBase.CreateFunc CF_S680 = Skill_0670.Evolution.Create;

        static SkillBase.CreateFunc CF_S681 = Skill_0671.Automatic.Create;
        static SkillBase.CreateFunc CF_S682 = Skill_0671.Activated.Create;
        static SkillBase.CreateFunc CF_S683 = Skill_0671.Attack.Create;

        static SkillBase.CreateFunc CF_S684 = Skill_0672.Pressure.Create;
        static SkillBase.CreateFunc CF_S685 = Skill_0672.Barricade.Create;

        static SkillBase.CreateFunc CF_S686 = Skill_0673.Bullet.Create;

        static SkillBase.CreateFunc CF_S687 = Skill_0675.Eternity.Create;
        static SkillBase.CreateFunc CF_S688 = Skill_0675.Deffense.Create;

        static SkillBase.CreateFunc CF_S689 = Skill_0677.Barricade.Create;
        static SkillBase.CreateFunc CF_S690 = Skill_0677.Eternity.Create;

        static SkillBase.CreateFunc CF_S691 = Skill_0678.Activated.Create;
        static SkillBase.CreateFunc CF_S692 = Skill_0678.Barricade.Create;

        static SkillBase.CreateFunc CF_S693 = Skill_0679.Attack.Create;
        static SkillBase.CreateFunc CF_S694 = Skill_0679.Activated.Create;

        static SkillBase.CreateFunc CF_S695 = Skill_0680.Attack.Create;
        static SkillBase.CreateFunc CF_S696 = Skill_0680.Automatic.Create;

        static SkillBase.CreateFunc CF_S697 = Skill_0681.AttackCharge.Create;
        static SkillBase.CreateFunc CF_S698 = Skill_0681.Automatic.Create;

        static SkillBase.CreateFunc CF_S699 = Skill_0682.AttackCharge.Create;
        static SkillBase.CreateFunc CF_S700 = Skill_0682.Automatic.Create;
        static SkillBase.CreateFunc CF_S701 = Skill_0682.Attack.Create;

        static SkillBase.CreateFunc CF_S702 = Skill_0683.Attack.Create;
        static SkillBase.CreateFunc CF_S703 = Skill_0683.AttackCharge.Create;
        static SkillBase.CreateFunc CF_S704 = Skill_0683.Automatic.Create;

        static SkillBase.CreateFunc CF_S705 = Skill_0686.AttackCharge.Create;

        static SkillBase.CreateFunc CF_S706 = Skill_0687.ExtraActivated.Create;

        static SkillBase.CreateFunc CF_S707 = Skill_0688.ExtraActivated.Create;

        static SkillBase.CreateFunc CF_S708 = Skill_0689.ExtraActivated.Create;

        static SkillBase.CreateFunc CF_S709 = Skill_0690.Attack.Create;
        static SkillBase.CreateFunc CF_S710 = Skill_0690.Automatic.Create;
        static SkillBase.CreateFunc CF_S711 = Skill_0690.Evolution.Create;

        static SkillBase.CreateFunc CF_S712 = Skill_0691.Attack.Create;
        static SkillBase.CreateFunc CF_S713 = Skill_0691.Activated.Create;
        static SkillBase.CreateFunc CF_S714 = Skill_0691.Automatic.Create;

        static SkillBase.CreateFunc CF_S715 = Skill_0692.Activated.Create;
        static SkillBase.CreateFunc CF_S716 = Skill_0692.Attack.Create;
        static SkillBase.CreateFunc CF_S717 = Skill_0692.Cooperation.Create;

        static SkillBase.CreateFunc CF_S718 = Skill_0693.Automatic1.Create;
        static SkillBase.CreateFunc CF_S719 = Skill_0693.Automatic2.Create;
        static SkillBase.CreateFunc CF_S720 = Skill_0693.ResetCoop.Create;

        static SkillBase.CreateFunc CF_S721 = Skill_0694.Eternity.Create;
        static SkillBase.CreateFunc CF_S722 = Skill_0694.Attack.Create;
        static SkillBase.CreateFunc CF_S723 = Skill_0694.Evolution.Create;

        static SkillBase.CreateFunc CF_S724 = Skill_0695.Automatic.Create;
        static SkillBase.CreateFunc CF_S725 = Skill_0695.Activated.Create;
        static SkillBase.CreateFunc CF_S726 = Skill_0695.Attack.Create;

        static SkillBase.CreateFunc CF_S727 = Skill_0696.Attack.Create;
        static SkillBase.CreateFunc CF_S728 = Skill_0696.QuickPlace.Create;

        static SkillBase.CreateFunc CF_S729 = Skill_0697.Place.Create;
        static SkillBase.CreateFunc CF_S730 = Skill_0697.Activated.Create;

        static SkillBase.CreateFunc CF_S731 = Skill_0699.Place.Create;
        static SkillBase.CreateFunc CF_S732 = Skill_0699.Barricade.Create;

        static SkillBase.CreateFunc CF_S733 = Skill_0700.Place.Create;
        static SkillBase.CreateFunc CF_S734 = Skill_0700.Bullet.Create;

        static SkillBase.CreateFunc CF_S735 = Skill_0701.Place.Create;
        static SkillBase.CreateFunc CF_S736 = Skill_0701.Bullet.Create;

        static SkillBase.CreateFunc CF_S737 = Skill_0702.Activated.Create;

        static SkillBase.CreateFunc CF_S738 = Skill_0703.Place.Create;
        static SkillBase.CreateFunc CF_S739 = Skill_0703.Automatic.Create;

        static SkillBase.CreateFunc CF_S740 = Skill_0704.QuickPlace.Create;
        static SkillBase.CreateFunc CF_S741 = Skill_0704.Place.Create;

        static SkillBase.CreateFunc CF_S742 = Skill_0706.QuickPlace.Create;

        static SkillBase.CreateFunc CF_S743 = Skill_0709.Deffense.Create;

        static SkillBase.CreateFunc CF_S744 = Skill_0710.ExtraActivated.Create;

        static SkillBase.CreateFunc CF_S745 = Skill_0711.ExtraActivated.Create;

        static SkillBase.CreateFunc CF_S746 = Skill_0712.ExtraActivated.Create;

        static SkillBase.CreateFunc CF_S747 = Skill_0713.Evolution.Create;
        static SkillBase.CreateFunc CF_S748 = Skill_0713.Attack.Create;
        static SkillBase.CreateFunc CF_S749 = Skill_0713.Strike.Create;

        static SkillBase.CreateFunc CF_S750 = Skill_0714.Activated.Create;
        static SkillBase.CreateFunc CF_S751 = Skill_0714.Attack.Create;
        static SkillBase.CreateFunc CF_S752 = Skill_0714.Eternity.Create;

        static SkillBase.CreateFunc CF_S753 = Skill_0715.Activated.Create;
        static SkillBase.CreateFunc CF_S754 = Skill_0715.Attack.Create;
        static SkillBase.CreateFunc CF_S755 = Skill_0715.Evolution.Create;

        static SkillBase.CreateFunc CF_S756 = Skill_0716.Activated.Create;
        static SkillBase.CreateFunc CF_S757 = Skill_0716.Attack.Create;

        static SkillBase.CreateFunc CF_S758 = Skill_0717.Barricade.Create;
        static SkillBase.CreateFunc CF_S759 = Skill_0717.Eternity.Create;

        static SkillBase.CreateFunc CF_S760 = Skill_0719.Automatic.Create;
        static SkillBase.CreateFunc CF_S761 = Skill_0719.ComboPlace.Create;

        static SkillBase.CreateFunc CF_S762 = Skill_0721.Activated.Create;

        static SkillBase.CreateFunc CF_S763 = Skill_0723.Attack.Create;
        static SkillBase.CreateFunc CF_S764 = Skill_0723.ComboPlace.Create;

        static SkillBase.CreateFunc CF_S765 = Skill_0724.ComboPlace.Create;

        static SkillBase.CreateFunc CF_S766 = Skill_0725.ComboPlace.Create;

        static SkillBase.CreateFunc CF_S767 = Skill_0726.Barricade.Create;
        static SkillBase.CreateFunc CF_S768 = Skill_0726.Deffense.Create;

        static SkillBase.CreateFunc CF_S769 = Skill_0727.Place.Create;

        static SkillBase.CreateFunc CF_S770 = Skill_0728.Attack.Create;
        static SkillBase.CreateFunc CF_S771 = Skill_0728.Bullet.Create;

        static SkillBase.CreateFunc CF_S772 = Skill_0729.Place.Create;
        static SkillBase.CreateFunc CF_S773 = Skill_0729.Activated.Create;

        static SkillBase.CreateFunc CF_S774 = Skill_0732.ExtraActivated.Create;

        static SkillBase.CreateFunc CF_S775 = Skill_0733.ExtraActivated.Create;

        static SkillBase.CreateFunc CF_S776 = Skill_0734.ExtraActivated.Create;


        /// <summary>
        /// Keys are card SysIDs as strings and must match info.SysID exactly. Each array holds
        /// skill creators in the order the skills are numbered, and that position picks both the
        /// text label suffix and the extra time. The same creator or the same array contents may
        /// appear under more than one key.
        /// </summary>
        private static Dictionary<string, SkillBase.CreateFunc[]> SkillCreateList = new Dictionary<string, SkillBase.CreateFunc[]> {
            {"1",new []{CF_S001,CF_S002}},//011 15%
                {"2",new []{CF_S003,CF_S004}},//012
                {"5",new []{CF_S007,CF_S008}},//033
                {"6",new []{CF_S009,CF_S010}},//037set

                {"7",new []{CF_S011,CF_S012,CF_S013}},//179 15%
                {"9",new []{CF_S014}},//204
                {"14",new []{CF_S015,CF_S016,CF_S017}},//295 20%
                    {"17",new []{CF_S018,CF_S019,CF_S020}},//344
                    {"18",new []{CF_S021}},//342
                    {"20",new []{CF_S022,CF_S023}},//351
                        {"22",new []{CF_S024}},//243
                        {"23",new []{CF_S025}},//240

                        {"25",new []{CF_S026}},//235 　発動ワザの前に判定
                        {"27",new []{CF_S027}},//225

                        {"34",new []{CF_S028,CF_S029}},//365
                        {"35",new []{CF_S030,CF_S031}},//363

                        {"41",new []{CF_S032}},//070
                    {"42",new []{CF_S033}},//079

                {"45",new []{CF_S034}},//108
                    {"48",new []{CF_S035}},//085
                    {"50",new []{CF_S036,CF_S037}},//086
                    {"51",new []{CF_S038,CF_S039,CF_S040}},//091

                    {"52",new []{CF_S041}},//090
                    {"54",new []{CF_S042}},//100
                    {"58",new []{CF_S043}},//099
                        {"62",new []{CF_S044}},//021
                        {"63",new []{CF_S045}},//019

                    {"66",new []{CF_S046,CF_S047,CF_S048}},//007
                    {"73",new []{CF_S049}},//369

                {"84",new []{CF_S050,CF_S051,CF_S052}},
                {"86",new []{CF_S053,CF_S054,CF_S055}},
                {"87",new []{CF_S056}},

                {"95",new []{CF_S057,CF_S058}},//399
                {"96",new []{CF_S059,CF_S060}},//398

                {"103",new []{CF_S061,CF_S062,CF_S063}},
                {"105",new []{CF_S064}},
                    {"108",new []{CF_S065,CF_S066}},
                        {"109",new []{CF_S067}},
                    {"110",new []{CF_S068,CF_S069}},
                    {"111",new []{CF_S070}},
                    {"112",new []{CF_S071}},
                    {"113",new []{CF_S072}},

                {"121",new []{CF_S073}},
                {"122",new []{CF_S074}},
                    {"127",new []{CF_S075,CF_S076}},
                        {"128",new []{CF_S077,CF_S078}},

                    {"129",new []{CF_S079,CF_S080,CF_S081}},
                    {"130",new []{CF_S082,CF_S083,CF_S084}},
                    {"131",new []{CF_S085,CF_S086}},
                    {"132",new []{CF_S087,CF_S088,CF_S089}},

                    {"133",new []{CF_S090,CF_S091,CF_S092}},
                    {"134",new []{CF_S093,CF_S094}},
                    {"135",new []{CF_S095,CF_S096,CF_S097}},
                    {"136",new []{CF_S098,CF_S099}},
                    {"137",new []{CF_S100,CF_S101}},
                    {"138",new []{CF_S102,CF_S103}},
                    {"139",new []{CF_S104,CF_S105}},
                    {"140",new []{CF_S106,CF_S107}},
                    {"141",new []{CF_S108}},
                    {"142",new []{CF_S109,CF_S110,CF_S111}},
                    {"143",new []{CF_S112,CF_S113}},
                    {"144",new []{CF_S114,CF_S115}},

                    {"145",new []{CF_S116}},
                    {"146",new []{CF_S117,CF_S118}},
                    {"147",new []{CF_S119,CF_S120}},
                    {"148",new []{CF_S121,CF_S122}},
                    {"149",new []{CF_S123}},

                    {"150",new []{CF_S124,CF_S125}},
                    {"151",new []{CF_S126}},

                    {"123",new []{CF_S127}},
                    {"125",new []{CF_S128}},
                    {"152",new []{CF_S129,CF_S130}},

                    {"153",new []{CF_S131,CF_S132}},
                    {"154",new []{CF_S133,CF_S134,CF_S135}},
                    {"155",new []{CF_S136,CF_S137,CF_S138}},
                    {"156",new []{CF_S139}},
                    {"157",new []{CF_S140,CF_S141,CF_S142}},
                    {"158",new []{CF_S143,CF_S144,CF_S145}},
                    {"159",new []{CF_S146}},

                    {"160",new []{CF_S147,CF_S148,CF_S149,CF_S150}},
                    {"161",new []{CF_S151,CF_S152,CF_S153}},

                    {"162",new []{CF_S154,CF_S155,CF_S156,CF_S157,CF_S158}},
                    {"163",new []{CF_S159,CF_S160,CF_S161,CF_S162}},
                    {"164",new []{CF_S163,CF_S164}},

                    {"165",new []{CF_S165,CF_S166,CF_S167,CF_S168}},
                    {"166",new []{CF_S169,CF_S170}},
                    {"167",new []{CF_S171,CF_S172}},
                    {"168",new []{CF_S173,CF_S174,CF_S175}},
                    {"169",new []{CF_S176}},
                    {"170",new []{CF_S177}},
                    {"171",new []{CF_S178}},
                    {"172",new []{CF_S179,CF_S180,CF_S181,CF_S182}},
                    {"173",new []{CF_S179,CF_S180,CF_S181,CF_S182}},
                    {"174",new []{CF_S183,CF_S184,CF_S185,CF_S186}},
                    {"175",new []{CF_S188}},
                    {"176",new []{CF_S189}},
                    {"177",new []{CF_S190}},
                    {"178",new []{CF_S191}},
                    {"179",new []{CF_S192}},

                    {"181",new []{CF_S193,CF_S194}},
                    {"182",new []{CF_S195,CF_S196}},

                    {"183",new []{CF_S197}},

                    {"3",new []{CF_S198,CF_S199,CF_S200}},
                    {"4",new []{CF_S201,CF_S202}},
                    {"8",new []{CF_S203}},
                    {"15",new []{CF_S204}},
                    {"21",new []{CF_S205}},
                    {"26",new []{CF_S206,CF_S207,CF_S208}},
                    {"28",new []{CF_S209,CF_S210,CF_S211}},
                    {"29",new []{CF_S212,CF_S213}},
                    {"30",new []{CF_S214,CF_S215}},
                    {"31",new []{CF_S216}},
                    {"33",new []{CF_S217}},
                    {"53",new []{CF_S218,CF_S219,CF_S220}},
                    {"55",new []{CF_S221,CF_S222,CF_S223}},
                    {"56",new []{CF_S224,CF_S225}},
                    {"57",new []{CF_S226}},
                    {"59",new []{CF_S227}},
                    {"60",new []{CF_S228}},
                    {"61",new []{CF_S229}},
                    {"74",new []{CF_S230}},
                    {"78",new []{CF_S231}},
                    {"82",new []{CF_S232,CF_S233}},
                    {"83",new []{CF_S234,CF_S235}},
                    {"85",new []{CF_S236,CF_S237}},
                    {"93",new []{CF_S238}},
                    {"98",new []{CF_S239,CF_S240}},
                    {"99",new []{CF_S241}},
                    {"100",new []{CF_S242,CF_S243,CF_S244}},
                    {"101",new []{CF_S245,CF_S246}},
                    {"102",new []{CF_S247,CF_S248,CF_S249}},
                    {"104",new []{CF_S250,CF_S251,CF_S252}},
                    {"106",new []{CF_S253,CF_S254,CF_S255}},
                    {"107",new []{CF_S256,CF_S257,CF_S258}},
                    {"114",new []{CF_S259}},
                    {"115",new []{CF_S260,CF_S261,CF_S262}},
                    {"116",new []{CF_S263,CF_S264}},
                    {"117",new []{CF_S265}},
                    {"118",new []{CF_S266}},
                    {"124",new []{CF_S267,CF_S268,CF_S269}},
                    {"126",new []{CF_S270,CF_S271,CF_S272}},
                    {"201",new []{CF_S273,CF_S274,CF_S275}},
                    {"202",new []{CF_S276,CF_S277,CF_S278}},
                    {"203",new []{CF_S279,CF_S280,CF_S281}},
                    {"204",new []{CF_S282,CF_S283}},
                    {"207",new []{CF_S284}},
                    {"209",new []{CF_S285}},
                    {"216",new []{CF_S286}},
                    {"221",new []{CF_S287}},
                    {"224",new []{CF_S288}},
                    {"225",new []{CF_S289}},
                    {"226",new []{CF_S290,CF_S291}},
                    {"227",new []{CF_S292,CF_S293,CF_S294}},
                    {"228",new []{CF_S295,CF_S296,CF_S297}},
                    {"229",new []{CF_S298,CF_S299}},
                    {"230",new []{CF_S300,CF_S301,CF_S302}},
                    {"231",new []{CF_S303,CF_S304}},
                    {"232",new []{CF_S305,CF_S306,CF_S307}},
                    {"233",new []{CF_S308,CF_S309}},
                    {"234",new []{CF_S310}},
                    {"235",new []{CF_S311}},
                    {"236",new []{CF_S312}},
                    {"237",new []{CF_S313}},
                    {"240",new []{CF_S314}},
                    {"244",new []{CF_S315}},
                    {"247",new []{CF_S316}},
                    {"249",new []{CF_S317}},
                    {"253",new []{CF_S318,CF_S319}},
                    {"256",new []{CF_S320,CF_S321,CF_S322}},
                    {"257",new []{CF_S323,CF_S324}},
                    {"258",new []{CF_S325,CF_S326,CF_S327}},
                    {"259",new []{CF_S328,CF_S329}},
                    {"260",new []{CF_S330,CF_S331,CF_S332}},
                    {"261",new []{CF_S333,CF_S334}},
                    {"262",new []{CF_S335}},
                    {"263",new []{CF_S336}},
                    {"264",new []{CF_S337}},
                    {"273",new []{CF_S338}},
                    {"275",new []{CF_S339}},
                    {"280",new []{CF_S340}},
                    {"281",new []{CF_S341}},
                    {"282",new []{CF_S342}},
                    {"283",new []{CF_S343}},
                    {"285",new []{CF_S344}},
                    {"286",new []{CF_S345,CF_S346,CF_S347}},
                    {"287",new []{CF_S348,CF_S349,CF_S350}},
                    {"288",new []{CF_S351,CF_S352,CF_S353}},
                    {"289",new []{CF_S354}},
                    {"290",new []{CF_S355,CF_S356,CF_S357}},
                    {"291",new []{CF_S358,CF_S359}},
                    {"292",new []{CF_S360,CF_S361,CF_S362}},
                    {"293",new []{CF_S363,CF_S364}},
                    {"294",new []{CF_S365,CF_S366,CF_S367}},
                    {"295",new []{CF_S368}},
                    {"296",new []{CF_S369,CF_S370,CF_S371}},
                    {"297",new []{CF_S372,CF_S373}},
                    {"298",new []{CF_S374,CF_S375}},
                    {"300",new []{CF_S376}},
                    {"302",new []{CF_S377}},
                    {"304",new []{CF_S378}},
                    {"306",new []{CF_S379}},
                    {"307",new []{CF_S380}},
                    {"308",new []{CF_S381}},
                    {"309",new []{CF_S382}},
                    {"310",new []{CF_S383}},
                    {"311",new []{CF_S384}},
                    {"316",new []{CF_S385}},
                    {"318",new []{CF_S386}},
                    {"320",new []{CF_S387}},
                    {"322",new []{CF_S388}},
                    {"331",new []{CF_S389}},
                    {"416",new []{CF_S390,CF_S391,CF_S392}},
                    {"417",new []{CF_S393,CF_S394,CF_S395}},
                    {"418",new []{CF_S396,CF_S397,CF_S398}},
                    {"419",new []{CF_S399,CF_S400}},
                    {"420",new []{CF_S401,CF_S402,CF_S403}},
                    {"421",new []{CF_S404,CF_S405,CF_S406}},
                    {"422",new []{CF_S407,CF_S408,CF_S409}},
                    {"423",new []{CF_S410,CF_S411}},
                    {"424",new []{CF_S412,CF_S413}},
                    {"425",new []{CF_S414}},
                    {"426",new []{CF_S415}},
                    {"427",new []{CF_S416}},
                    {"428",new []{CF_S417,CF_S418}},
                    {"429",new []{CF_S419}},
                    {"430",new []{CF_S420}},
                    {"431",new []{CF_S421,CF_S422}},
                    {"432",new []{CF_S423}},
                    {"433",new []{CF_S424}},
                    {"434",new []{CF_S425}},
                    {"438",new []{CF_S426,CF_S427}},
                    {"441",new []{CF_S428}},
                    {"446",new []{CF_S429}},
                    {"450",new []{CF_S430,CF_S431,CF_S432,CF_S433}},
                    {"451",new []{CF_S434,CF_S435}},
                    {"452",new []{CF_S436,CF_S437}},
                    {"453",new []{CF_S438,CF_S439,CF_S440}},
                    {"454",new []{CF_S441,CF_S442,CF_S443}},
                    {"455",new []{CF_S444,CF_S445,CF_S446}},
                    {"456",new []{CF_S447,CF_S448}},
                    {"458",new []{CF_S449}},
                    {"460",new []{CF_S450}},
                    {"464",new []{CF_S451}},
                    {"465",new []{CF_S452}},
                    {"469",new []{CF_S453}},
                    {"471",new []{CF_S454}},
                    {"475",new []{CF_S455}},
                    {"479",new []{CF_S456,CF_S457}},
                    {"480",new []{CF_S458,CF_S459,CF_S460}},
                    {"481",new []{CF_S461,CF_S462,CF_S463}},
                    {"482",new []{CF_S464,CF_S465,CF_S466}},
                    {"483",new []{CF_S467,CF_S468,CF_S469}},
                    {"484",new []{CF_S470,CF_S471}},
                    {"485",new []{CF_S472,CF_S473}},
                    {"486",new []{CF_S474}},
                    {"487",new []{CF_S475}},
                    {"489",new []{CF_S476}},
                    {"498",new []{CF_S477}},
                    {"501",new []{CF_S478}},
                    {"504",new []{CF_S479}},
                    {"506",new []{CF_S480}},
                    {"508",new []{CF_S481,CF_S482,CF_S483}},
                    {"509",new []{CF_S484,CF_S485}},
                    {"511",new []{CF_S486,CF_S487,CF_S488}},
                    {"512",new []{CF_S489,CF_S490,CF_S491}},
                    {"513",new []{CF_S492,CF_S493}},
                    {"514",new []{CF_S494,CF_S495}},
                    {"515",new []{CF_S496}},
                    {"516",new []{CF_S497}},
                    {"517",new []{CF_S498}},
                    {"519",new []{CF_S499}},
                    {"520",new []{CF_S500}},
                    {"522",new []{CF_S501}},
                    {"523",new []{CF_S502}},
                    {"528",new []{CF_S503}},
                    {"532",new []{CF_S504}},
                    {"533",new []{CF_S505}},
                    {"534",new []{CF_S506}},
                    {"537",new []{CF_S507,CF_S508,CF_S509}},
                    {"538",new []{CF_S510,CF_S511,CF_S512}},
                    {"539",new []{CF_S513,CF_S514,CF_S515}},
                    {"540",new []{CF_S516,CF_S517,CF_S518}},
                    {"541",new []{CF_S519,CF_S520,CF_S521}},
                    {"542",new []{CF_S522,CF_S523,CF_S524}},
                    {"544",new []{CF_S525}},
                    {"545",new []{CF_S526,CF_S527}},
                    {"546",new []{CF_S528}},
                    {"547",new []{CF_S529,CF_S530}},
                    {"549",new []{CF_S531,CF_S532}},
                    {"551",new []{CF_S533}},
                    {"553",new []{CF_S534}},
                    {"558",new []{CF_S535,CF_S536}},
                    {"559",new []{CF_S537}},
                    {"560",new []{CF_S538}},
                    {"561",new []{CF_S539}},
                    {"562",new []{CF_S540,CF_S541}},
                    {"563",new []{CF_S542}},
                    {"564",new []{CF_S543}},
                    {"565",new []{CF_S544}},
                    {"568",new []{CF_S545,CF_S546,CF_S547}},
                    {"569",new []{CF_S548,CF_S549,CF_S550}},
                    {"570",new []{CF_S551,CF_S552,CF_S553}},
                    {"571",new []{CF_S554,CF_S555,CF_S556}},
                    {"572",new []{CF_S557,CF_S558}},
                    {"573",new []{CF_S559}},
                    {"576",new []{CF_S560}},
                    {"577",new []{CF_S561}},
                    {"580",new []{CF_S562}},
                    {"581",new []{CF_S563}},
                    {"586",new []{CF_S564}},
                    {"587",new []{CF_S565,CF_S566}},
                    {"589",new []{CF_S567}},
                    {"590",new []{CF_S568}},
                    {"591",new []{CF_S569,CF_S570,CF_S571}},
                    {"592",new []{CF_S572,CF_S573,CF_S574}},
                    {"593",new []{CF_S575,CF_S576,CF_S577}},
                    {"594",new []{CF_S578,CF_S579,CF_S580}},
                    {"595",new []{CF_S581,CF_S582,CF_S583}},
                    {"596",new []{CF_S584,CF_S585,CF_S586}},
                    {"597",new []{CF_S587,CF_S588,CF_S589}},
                    {"598",new []{CF_S590,CF_S591}},
                    {"599",new []{CF_S592,CF_S593,CF_S594}},
                    {"600",new []{CF_S595,CF_S596}},
                    {"601",new []{CF_S597,CF_S598}},
                    {"602",new []{CF_S599}},
                    {"603",new []{CF_S600}},
                    {"604",new []{CF_S601}},
                    {"605",new []{CF_S602,CF_S603}},
                    {"609",new []{CF_S604,CF_S605}},
                    {"610",new []{CF_S606,CF_S607}},
                    {"614",new []{CF_S608}},
                    {"615",new []{CF_S609}},
                    {"616",new []{CF_S610}},
                    {"618",new []{CF_S611,CF_S612}},
                    {"619",new []{CF_S613}},
                    {"622",new []{CF_S614,CF_S615,CF_S616}},
                    {"623",new []{CF_S617,CF_S618,CF_S619}},
                    {"624",new []{CF_S620,CF_S621,CF_S622}},
                    {"625",new []{CF_S623,CF_S624,CF_S625}},
                    {"626",new []{CF_S626,CF_S627,CF_S628}},
                    {"627",new []{CF_S629,CF_S630}},
                    {"628",new []{CF_S631}},
                    {"629",new []{CF_S632}},
                    {"630",new []{CF_S633}},
                    {"633",new []{CF_S634}},
                    {"634",new []{CF_S635}},
                    {"635",new []{CF_S636}},
                    {"636",new []{CF_S637}},
                    {"639",new []{CF_S638}},
                    {"640",new []{CF_S639}},
                    {"642",new []{CF_S640}},
                    {"645",new []{CF_S641}},
                    {"646",new []{CF_S642,CF_S643,CF_S644}},
                    {"647",new []{CF_S645,CF_S646,CF_S647}},
                    {"648",new []{CF_S648,CF_S649,CF_S650}},
                    {"649",new []{CF_S651,CF_S652}},
                    {"650",new []{CF_S653,CF_S654}},
                    {"651",new []{CF_S655,CF_S656}},
                    {"654",new []{CF_S657}},
                    {"656",new []{CF_S658,CF_S659}},
                    {"657",new []{CF_S660}},
                    {"658",new []{CF_S661,CF_S662}},
                    {"660",new []{CF_S663,CF_S664}},
                    {"661",new []{CF_S665}},
                    {"662",new []{CF_S666}},
                    {"663",new []{CF_S667}},
                    {"664",new []{CF_S668,CF_S669}},
                    {"665",new []{CF_S670}},
                    {"666",new []{CF_S671}},
                    {"667",new []{CF_S672}},
                    {"668",new []{CF_S673,CF_S674,CF_S675}},
                    {"669",new []{CF_S676,CF_S677}},
                    {"670",new []{CF_S678,CF_S679,CF_S680}},
                    {"671",new []{CF_S681,CF_S682,CF_S683}},
                    {"672",new []{CF_S684,CF_S685}},
                    {"673",new []{CF_S686}},
                    {"675",new []{CF_S687,CF_S688}},
                    {"677",new []{CF_S689,CF_S690}},
                    {"678",new []{CF_S691,CF_S692}},
                    {"679",new []{CF_S693,CF_S694}},
                    {"680",new []{CF_S695,CF_S696}},
                    {"681",new []{CF_S697,CF_S698}},
                    {"682",new []{CF_S699,CF_S700,CF_S701}},
                    {"683",new []{CF_S702,CF_S703,CF_S704}},
                    {"686",new []{CF_S705}},
                    {"687",new []{CF_S706}},
                    {"688",new []{CF_S707}},
                    {"689",new []{CF_S708}},
                    {"690",new []{CF_S709,CF_S710,CF_S711}},
                    {"691",new []{CF_S712,CF_S713,CF_S714}},
                    {"692",new []{CF_S715,CF_S716,CF_S717}},
                    {"693",new []{CF_S718,CF_S719,CF_S720}},
                    {"694",new []{CF_S721,CF_S722,CF_S723}},
                    {"695",new []{CF_S724,CF_S725,CF_S726}},
                    {"696",new []{CF_S727,CF_S728}},
                    {"697",new []{CF_S729,CF_S730}},
                    {"699",new []{CF_S731,CF_S732}},
                    {"700",new []{CF_S733,CF_S734}},
                    {"701",new []{CF_S735,CF_S736}},
                    {"702",new []{CF_S737}},
                    {"703",new []{CF_S738,CF_S739}},
                    {"704",new []{CF_S740,CF_S741}},
                    {"706",new []{CF_S742}},
                    {"709",new []{CF_S743}},
                    {"710",new []{CF_S744}},
                    {"711",new []{CF_S745}},
                    {"712",new []{CF_S746}},
                    {"713",new []{CF_S747,CF_S748,CF_S749}},
                    {"714",new []{CF_S750,CF_S751,CF_S752}},
                    {"715",new []{CF_S753,CF_S754,CF_S755}},
                    {"716",new []{CF_S756,CF_S757}},
                    {"717",new []{CF_S758,CF_S759}},
                    {"719",new []{CF_S760,CF_S761}},
                    {"721",new []{CF_S762}},
                    {"723",new []{CF_S763,CF_S764}},
                    {"724",new []{CF_S765}},
                    {"725",new []{CF_S766}},
                    {"726",new []{CF_S767,CF_S768}},
                    {"727",new []{CF_S769}},
                    {"728",new []{CF_S770,CF_S771}},
                    {"729",new []{CF_S772,CF_S773}},
                    {"732",new []{CF_S774}},
                    {"733",new []{CF_S775}},
                    {"734",new []{CF_S776}},

        };

        /**
     * カードテーブルからスキルを生成
     * @param  カード情報
     */
        public static void CreateSkillList(ref CardInfo info) {
            // Cards whose SysID has no entry here get no skills at all; the method returns without
            // touching info.SkillList, so adding a card means adding a row to SkillCreateList as
            // well as to the card table.
            if (SkillCreateList.ContainsKey(info.SysID)) {
                // この枚目のスキルを所持している
                var m_card = CardTable.Get(info.SysID);

                // skillID comes from the card table entry for this SysID, so CardTable must hold a
                // row for every key in SkillCreateList.
                string skillID = m_card.skill_id;
                string textID = string.Empty;

                // t_skillテーブルから持ってくる skillID
                var skill_list = ParameterM_skill.Get();
                M_skill info2 = null;
                // Linear search that stops at the first row whose id equals skillID; with
                // duplicate ids only the earliest row is used. When none match, textID stays empty
                // and labels become "_1", "_2" and so on.
                for (int i = 0; i < skill_list.Length; i++) {
                    if (skill_list[i].id == skillID) {
                        info2 = skill_list[i];
                        textID = skill_list[i].detail_text_id;
                        break;
                    }
                }
                // Indexing is safe here only because the ContainsKey check above has already
                // passed for the same key.
                var skill = SkillCreateList[info.SysID];

                for (var i = 0; i < skill.Length; i++) {
                    // Each call builds a new skill object, so cards sharing the same creators
                    // still get separate instances.
                    var tmp = skill[i]();
                    // Every skill of a card takes the card's single skill_id, not a per-skill ID;
                    // skills of one card are told apart only by Index.
                    tmp.ID = skillID;
                    // Index is 1-based while the loop counter is 0-based; the text label and the
                    // time_1 to time_3 mapping both rely on this offset.
                    tmp.Index = i + 1;
                    // The label joins the skill row's detail_text_id with the 1-based index, so
                    // with detail_text_id "X" the second skill gets "X_2". Reordering the creators
                    // in a card's array therefore changes which description each skill shows.
                    tmp.TextLabel = textID + "_" + tmp.Index;  // TextLabel スキル説明の担当

                    // Only the first three skills of a card get an extra time from the skill row;
                    // a fourth or fifth creator (as for IDs 160, 162, 163, 165, 172 to 174) keeps
                    // whatever ExtraTime its Create sets. info2 stays null when no row in
                    // ParameterM_skill matches the card's skill_id, so the first iteration would
                    // then throw on info2.time_1.
                    switch (i) {
                        case 0:
                            tmp.ExtraTime = info2.time_1;
                            break;
                        case 1:
                            tmp.ExtraTime = info2.time_2;
                            break;
                        case 2:
                            tmp.ExtraTime = info2.time_3;
                            break;
                    }

                    // The skill holds the same CardInfo that receives it in SkillList, tying the
                    // two together.
                    tmp.Info = info;
                    info.SkillList.Add(tmp);
                }
            }
        }
    }
}
