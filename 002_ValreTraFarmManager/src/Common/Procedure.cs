/*
 * Runs an ordered list of steps by moving a cursor forward and back, and raises Finished once the
 * cursor moves past the last step. StepIndex starts at -1, before the first step, so the first
 * Next call reaches step 0. Each step is initialized once, the first time the cursor lands on it,
 * and then performed with the direction of travel. Cancel raises Cancelled unless Finished has
 * already been raised.
 */
namespace ValreTra.FarmManager.Common
{
    using System;
    using System.Collections.Generic;

    public class Procedure : IProcedure
    {
        private readonly List<IProcedureStep> steps = new List<IProcedureStep>();

        private bool finished;
        /// <summary>
        /// -1 means before the first step and steps.Count means past the last; the setter keeps the
        /// value within that range.
        /// </summary>
        private int stepIndex = -1;

        public Procedure(params IProcedureStep[] steps)
        {
            this.Steps.AddRange(steps);
        }

        protected List<IProcedureStep> Steps
        {
            get
            {
                return this.steps;
            }
        }

        private int StepIndex
        {
            get
            {
                return this.stepIndex;
            }

            set
            {
                // With 3 steps, assigning 5 stores 3 and assigning -4 stores -1, so repeated Next
                // or Previous calls cannot run off either end.
                this.stepIndex = this.ConstrainToBounds(value);
            }
        }
        #region IProcedure Members
        public void Next()
        {
            this.ExitStep();

            this.StepIndex++;

            // Because the setter clamps, this is true only when the index equals Count.
            if (this.StepIndex > this.steps.Count - 1)
            {
                this.DoFinished();
                return;
            }

            this.PerformStep(StepDirection.Forward);
        }

        public void Previous()
        {
            // From index 0 this moves to -1, where PerformStep does nothing; from Count it moves
            // back to the last step and performs it.
            this.StepIndex--;
            this.PerformStep(StepDirection.Backward);
        }

        public void Cancel()
        {
            // Once Finished has been raised, Cancel does nothing.
            if (this.finished == true)
            {
                return;
            }

            this.DoCancelled();
        }

        public event Action<IProcedure> Finished;

        public event Action<IProcedure> Cancelled;
        #endregion

        private int ConstrainToBounds(int value)
        {
            int constrainedValue = value;
            if (value > this.steps.Count)
            {
                constrainedValue = this.steps.Count;
            }

            if (value < -1)
            {
                constrainedValue = -1;
            }

            return constrainedValue;
        }

        private void ExitStep()
        {
            if (this.ConstrainToBounds(this.StepIndex + 1) == this.StepIndex)
            {
                return;
            }
        }

        private void DoFinished()
        {
            this.finished = true;
            this.Finished?.Invoke(this);
        }

        private void PerformStep(StepDirection direction)
        {
            // These are the two off-list positions, -1 and Count, which have no step to perform.
            if (this.StepIndex == -1 || this.StepIndex >= this.steps.Count)
            {
                return;
            }


            // The procedure sets Initialized after Initialize returns, so revisiting a step with
            // Previous or Next performs it without initializing it again.
            if (!this.steps[this.StepIndex].Initialized)
            {
                this.steps[this.StepIndex].Initialize();
                this.steps[this.StepIndex].Initialized = true;
            }

            this.steps[this.StepIndex].Perform(this, direction);
        }

        private void DoCancelled()
        {
            this.Cancelled?.Invoke(this);
        }
    }
}
