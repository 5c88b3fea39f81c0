namespace Assets.Scripts.System.Application {
    /// <summary>
    /// State of a match-three cell. Cell markup ints 0-3 read as these too: M3_None is an absent
    /// cell, M3_Cell a full one, M3_Empty_Cell an empty one, M3_Factory a factory.
    /// </summary>
    public enum TypeOfCell {
        Cell_Absent = 0,
        Cell_Full = 1,
        Cell_Emty = 2,
        Cell_Factory = 3,
        Cell_None = 4,
        Cell_In_Action = 5,
        Cell_Ore = 6,
        Cell_Virtual_Hold = 7,
        Cell_Virtual_Hold_Matching = 8
    }
}
