/*
 * Three axe attack sound ids; Swoosh is the zero default.
 */
namespace STR.AI
{
    public enum AxeAttackSoundId
    {
        Swoosh,

        Flesh,

        Impact
    }
}
