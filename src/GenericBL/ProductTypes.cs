namespace LORVETRO.GenericBL
{
    /// <summary>
    /// The product names under which a template's settings are kept (the keys of
    /// TemplateMasterRedis.dcTemplateMaster values).
    /// </summary>
    public enum ProductTypes
    {
        IBT,
        DIET,
        RIBBON,
        CNT,
        TWS
    }
}
