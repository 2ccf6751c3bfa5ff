/*
 * Base for procedure steps: it holds the Initialized flag that the procedure sets, gives
 * Initialize an empty default, and leaves Perform abstract.
 */
namespace ValreTra.FarmManager.Common
{
    public abstract class ProcedureStepBase : IProcedureStep
    {
        #region IProcedureStep Members
        public bool Initialized { get; set; }

        public virtual void Initialize()
        {
        }

        public abstract void Perform(IProcedure procedure, StepDirection stepDirection);
        #endregion
    }
}
