/*
 * Promotion kinds, with Unknown as the default zero value.
 */
namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Enumerators
{
    public enum HPDIIPromotionType
    {
        Unknown,
        Machan,
        SmartApp,
        HPSA
    }
}
