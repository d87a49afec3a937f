namespace ElsaVel.BusinessLogic.Enums
{
    // The five margin buckets, sent to the server as their number: DRAW, 1-R1, R1+1-R2, R2+1-R3, R3+1+
    public enum MarginRange
    {
        /// <summary>
        /// Order matters: MarginLeft1 is 0 (draw) through MarginLeft5 as 4 on the wire.
        /// </summary>
        MarginLeft1,
        MarginLeft2,
        MarginLeft3,
        MarginLeft4,
        MarginLeft5
    }
}
