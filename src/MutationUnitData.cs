/*
 * Mutation unit definition whose BenefitReceiver text is localized by joining the key prefix, the
 * unit's name, and " BenefitReceiver".
 */
using I2.Loc;
using Newtonsoft.Json;
public class MutationUnitData : UnitData
{
    public MUTATION_UNIT_TYPE UnitType;

    public MutationUnitData()
    {
    }

    public string BenefitReceiver => LocalizationManager.GetTranslation(translationClass + _name + " BenefitReceiver");

    protected override string translationClass => "Mutation Units/";
}
