namespace LORVETRO.GenericBL
{
    /// <summary>Who started an EQSIP run: the scheduler service, or an admin by hand.</summary>
    public enum SchedulerMode
    {
        Auto = 1,
        Manual = 2
    }
}
