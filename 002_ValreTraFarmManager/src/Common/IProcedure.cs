using System;

namespace ValreTra.FarmManager.Common
{
    /// <summary>
    /// Defines a multi-step procedure to perform to reach an end result
    /// </summary>
    public interface IProcedure
    {
        /// <summary>
        /// Moves the procedure to the next step
        /// </summary>
        void Next();

        /// <summary>
        /// Back pedals the procedure to the previous step. 
        /// </summary>
        void Previous();

        /// <summary>
        /// Stops the procedure; Cancelled is raised when the user cancels.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Raised once the last step is done; the procedure itself is passed along.
        /// </summary>
        event Action<IProcedure> Finished;

        /// <summary>
        /// Fires when the user cancels out of the procedure
        /// </summary>
        event Action<IProcedure> Cancelled;
    }

    /// <summary>
    /// Defines a single step in a procedure including the view to use in this step,
    /// and the code to execute when asked to perform the step.
    /// </summary>
    public interface IProcedureStep
    {
        /// <summary>
        /// True if the step is initialized...used to initialize once on first navigation forward.
        /// </summary>
        bool Initialized { get; set; }
        
        /// <summary>
        /// Initializes this step, views etc... called the first time this step is performed.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Executes the work defined in this step
        /// </summary>
        /// <param name="procedure">The procedure being performed</param>
        /// <param name="stepDirection">Will contain the direction the step is being performed in</param>
        void Perform(IProcedure procedure, StepDirection stepDirection);
    }

    /// <summary>
    /// Tells Perform whether the step is reached going forward or back, so it can skip work not
    /// needed on the way back.
    /// </summary>
    public enum StepDirection
    {
        Forward, Backward
    }
}
