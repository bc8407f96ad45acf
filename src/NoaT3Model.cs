/*
 * Declares a model type with no members.
 */
namespace Ixtelin.Synapse3.NoaT3Model
{
    public class NoaT3Model
    {
    }
}
