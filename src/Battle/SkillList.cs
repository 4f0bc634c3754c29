/*
 * Maps card system IDs to ordered lists of skill creator delegates, then builds a card's skills
 * from them. The static creator fields are set first and gathered into SkillCreateList, keyed by
 * the SysID string. CreateSkillList looks up the card's SysID and reads the card's skill_id from
 * CardTable. It finds the matching M_skill row for text and timing, then calls each creator in
 * array order, numbering the results from 1 and appending them to info.SkillList. A creator's
 * position in its array fixes the skill's Index, its text label suffix and which time column it
 * may receive. Cards whose SysID has no entry get no skills.
 */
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
        /// CF_S001 above and this field together form the array for key "1". The S-number in a
        /// field name counts creators in declaration order and is not the card key; for example,
        /// key "5" uses CF_S007 and CF_S008.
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


        /// <summary>
        /// Key "14" lists these three creators in this order. Upgrade gets Index 1 and time_1,
        /// DoubleStrike gets Index 2 and time_2, and Automatic gets Index 3 and time_3.
        /// </summary>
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

        /// <summary>
        /// Key "84" takes Upgrade, DoubleStrike and Automatic from Skill_NA_0084 in that order, the
        /// same layout that keys "14", "17" and "86" use.
        /// </summary>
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

        /// <summary>
        /// Each of these fields forms a one-element array (keys "121" and "122"). Each of those
        /// cards gets a single skill with Index 1 and, when a skill row matches, time_1.
        /// </summary>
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

        /// <summary>
        /// CF_S127 and CF_S128 serve keys "123" and "125", which appear late in the dictionary.
        /// Their place there has no effect, because lookup is by key and only the order inside each
        /// array matters.
        /// </summary>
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
        /// <summary>
        /// Activated and Activated_2 are separate creators for the same card. In key "157" they sit
        /// at positions 0 and 1, so they get Index 1 and 2, labels ending "_1" and "_2", and time_1
        /// and time_2.
        /// </summary>
        static SkillBase.CreateFunc CF_S141 = Skill_NA_0157.Activated_2.Create;
        static SkillBase.CreateFunc CF_S142 = Skill_NA_0157.Automatic.Create;

        static SkillBase.CreateFunc CF_S143 = Skill_NA_0158.Place.Create;
        static SkillBase.CreateFunc CF_S144 = Skill_NA_0158.Activated.Create;
        static SkillBase.CreateFunc CF_S145 = Skill_NA_0158.Automatic.Create;

        static SkillBase.CreateFunc CF_S146 = Skill_NA_0159.Place.Create;


        /// <summary>
        /// The four Skill_NA_0160 creators make up key "160"'s array. Activated, in fourth place,
        /// becomes Index 4 and gets a label ending "_4".
        /// </summary>
        static SkillBase.CreateFunc CF_S147 = Skill_NA_0160.Union.Create;
        static SkillBase.CreateFunc CF_S148 = Skill_NA_0160.Eternity.Create;
        static SkillBase.CreateFunc CF_S149 = Skill_NA_0160.Place.Create;
        static SkillBase.CreateFunc CF_S150 = Skill_NA_0160.Activated.Create;

        static SkillBase.CreateFunc CF_S151 = Skill_NA_0161.Union.Create;
        static SkillBase.CreateFunc CF_S152 = Skill_NA_0161.Place.Create;
        static SkillBase.CreateFunc CF_S153 = Skill_NA_0161.Activated.Create;

        /// <summary>
        /// Key "162" uses all five Skill_NA_0162 creators in this order, the longest array in the
        /// table. Attack_2, at position 4, gets Index 5 and label suffix "_5".
        /// </summary>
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

        /// <summary>
        /// These four fields are placed in the arrays of both key "172" and key "173", so cards
        /// with either SysID get skills from the same creators. Each key still holds its own array
        /// instance, because each entry builds a new one.
        /// </summary>
        static SkillBase.CreateFunc CF_S179 = Skill_NA_0173.Arrival.Create;
        static SkillBase.CreateFunc CF_S180 = Skill_NA_0173.EnergyRest.Create;
        static SkillBase.CreateFunc CF_S181 = Skill_NA_0173.Eternity.Create;
        static SkillBase.CreateFunc CF_S182 = Skill_NA_0173.Activated.Create;

        static SkillBase.CreateFunc CF_S183 = Skill_NA_0174.ExtraActivated.Create;
        static SkillBase.CreateFunc CF_S184 = Skill_NA_0174.EnergyRest.Create;
        static SkillBase.CreateFunc CF_S185 = Skill_NA_0174.Automatic.Create;
        /// <summary>
        /// Automatic and Automatic2 are distinct creators. In key "174" they occupy positions 2 and
        /// 3, so Automatic gets Index 3 and time_3, and Automatic2 gets Index 4.
        /// </summary>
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

        /// <summary>
        /// Any creator field must stay above SkillCreateList. Static field initializers run in
        /// textual order, so a field declared below the dictionary would still be null when its
        /// array is built. Calling it in CreateSkillList would then throw a NullReferenceException.
        /// </summary>
        static SkillBase.CreateFunc CF_S197 = Skill_NA_0183.CounterPlace.Create;

        /// <summary>
        /// Built once by the collection initializer during static initialization. Each entry calls
        /// Add, so a repeated key would throw, and the class would fail type initialization on
        /// first use. The arrays hold the delegate values read at build time, so a later assignment
        /// to a CF_ field does not change them. Keys are compared as exact strings, so "05" would
        /// not match "5".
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

        };

        /**
     * カードテーブルからスキルを生成
     * @param  カード情報
     */
        public static void CreateSkillList(ref CardInfo info) {
            // Only SysIDs listed in SkillCreateList produce skills; any other card returns with
            // its SkillList untouched. A null SysID makes ContainsKey throw ArgumentNullException.
            if (SkillCreateList.ContainsKey(info.SysID)) {
                // この枚目のスキルを所持している
                var m_card = CardTable.Get(info.SysID);

                // Every skill created for this card shares this skill_id as its ID, and the skills
                // are told apart only by Index.
                string skillID = m_card.skill_id;
                // If no skill row matches, this stays empty. Every label is then just an
                // underscore and the index, such as "_1".
                string textID = string.Empty;

                // t_skillテーブルから持ってくる skillID
                var skill_list = ParameterM_skill.Get();
                // Stays null when no row matches. The switch below tests for that before reading
                // any time column.
                M_skill info2 = null;
                // Linear scan of the whole skill table on every call. The first row whose id
                // equals skillID wins, so a later row with the same id is ignored. String ==
                // compares ordinally, so ids must match exactly, including case.
                for (int i = 0; i < skill_list.Length; i++) {
                    if (skill_list[i].id == skillID) {
                        info2 = skill_list[i];
                        textID = skill_list[i].detail_text_id;
                        break;
                    }
                }
                // The ContainsKey check above ensures this indexer finds the key instead of
                // throwing KeyNotFoundException.
                var skill = SkillCreateList[info.SysID];

                // Array position drives numbering. For key "7" (Upgrade, TripleStrike, Automatic),
                // i runs from 0 to 2 and the skills get Index 1, 2 and 3.
                for (var i = 0; i < skill.Length; i++) {
                    // Invokes the creator. The result receives the fields set below, so a null
                    // return would throw on the next line.
                    var tmp = skill[i]();
                    tmp.ID = skillID;
                    // Index is one-based, matching the time_1 to time_3 columns and the label
                    // suffix.
                    tmp.Index = i + 1;
                    // For example, if detail_text_id were "abc", the second skill created here
                    // would get the label "abc_2".
                    tmp.TextLabel = textID + "_" + tmp.Index;  // TextLabel スキル説明の担当

                    // Only the first three skills of a card get an extra time from the skill row;
                    // a fourth or fifth creator (as for IDs 160, 162, 163, 165, 172 to 174) keeps
                    // whatever ExtraTime its Create sets. info2 stays null when no row in
                    // ParameterM_skill matches the card's skill_id, and then every skill keeps
                    // the ExtraTime its Create sets.
                    switch (info2 == null ? -1 : i) {
                        // Position 0, that is Index 1, takes time_1 from the matched row,
                        // replacing whatever ExtraTime its Create set. Cases 1 and 2 do the same
                        // with time_2 and time_3.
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

                    // Sets the link from the skill back to the card it belongs to before the skill
                    // is added to the card's list.
                    tmp.Info = info;
                    // Appends after any skills already in info.SkillList, so calling this twice
                    // for the same card adds a second set. SkillList must already exist when this
                    // runs.
                    info.SkillList.Add(tmp);
                }
            }
        }
    }
}
