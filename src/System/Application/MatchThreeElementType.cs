namespace Assets.Scripts.System.Application {
    /// <summary>
    /// Match-three board elements. The level markup stores these ints: cells 0-3 (the same ints
    /// as TypeOfCell), items 4-20 (chips 8-13 in a row for level colours), tiles 21-40.
    /// </summary>
    public enum MatchThreeElementType {
        M3_None = 0,
        M3_Cell = 1,
        M3_Empty_Cell = 2,
        M3_Factory = 3,

        M3_Random = 4,
        M3_Generator = 5,
        M3_Emty_Item = 6,
        M3_Ramdom_Chip = 7,
        M3_Chip_Red = 8,
        M3_Chip_Green = 9,
        M3_Chip_Blue = 10,
        M3_Chip_Yellow = 11,
        M3_Chip_Purple = 12,
        M3_Chip_White = 13,
        M3_Freak = 14,
        M3_Rainbow = 15,
        M3_Anchor = 16,
        M3_Bomb_1 = 17,
        M3_Bomb_2 = 18,
        M3_Bomb_3 = 19,
        M3_Bomb_4 = 20,

        M3_Emty_Tile = 21,
        M3_Anchor_Getter = 22,
        M3_Ice_1 = 23,
        M3_Ice_2 = 24,
        M3_Chain_1 = 25,
        M3_Chain_2 = 26,
        M3_Grass_1 = 27,
        M3_Grass_2 = 28,
        M3_Grass_3 = 29,
        M3_Clouds = 30,
        M3_Slim = 31,
        M3_Darkness = 32,
        M3_Box_1 = 33,
        M3_Box_2 = 34,
        M3_Box_3 = 35,
        M3_Box_4 = 36,
        M3_Rock_Ore_1 = 37,
        M3_Rock_Ore_2 = 38,
        M3_Rock_Ore_3 = 39,
        M3_Gnome = 40,

        M3_Main_Feather = 41,
        M3_Ore_Icon = 42
    }
}
