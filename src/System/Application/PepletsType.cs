namespace Assets.Scripts.System.Application {
    /// <summary>
    /// Pipe piece, one per pipe prefab in order: Peplet0 is a source, Peplet4 a mixer, Peplet5 an
    /// outlet.
    /// </summary>
    public enum PepletsType {
        Peplet0,
        Peplet1,
        Peplet2,
        Peplet3,
        Peplet4,
        Peplet5,
        Peplet6
    }
}
