namespace PrinoTia.Model.Enums
{
    /// <summary>
    /// The registration flow to compose. The aliases are the names MinoDor passes.
    /// </summary>
    public enum PrinoTiaType
    {
        Normal,
        License,
        Login,
        MelvaLio,

        Full = Normal,
        Subscription = Login,
        Optional = MelvaLio
    }
}
