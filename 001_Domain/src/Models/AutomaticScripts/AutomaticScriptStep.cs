using Domain.Languages;
using Domain.Models.SingleTests;
using System;

namespace Domain.Models.AutomaticScripts
{
    public abstract record AutomaticScriptStep
    {
        /// <summary>
        /// ExecutionCount and Notes are not checked against these limits anywhere in this record.
        /// </summary>
        public const int ExecutionCountMin = 1;
        public const int ExecutionCountMax = 100;
        public const int NotesMaxLength = 200;

        /// <summary>
        /// Holds the payload behind GetStep; it is null unless a derived record sets Step.
        /// </summary>
        private readonly object step = null;

        /// <summary>
        /// The type of the step.
        /// </summary>
        public StepType Type { get; init; }

        private readonly int executionCount;

        /// <summary>
        /// The number of times the step should be executed before moving onto the next step.
        /// </summary>
        public int ExecutionCount { get => executionCount; init => executionCount = value; }

        private readonly string notes = null;

        /// <summary>
        /// A custom note/description for the step.
        /// </summary>
        public string Notes { get => notes; init => notes = value; }

        private readonly SingleTestType? singleTestType;

        /// <summary>
        /// A single test type. Only used when Type equals SingleTest.
        /// </summary>
        public SingleTestType? SingleTestType { get => singleTestType; init => singleTestType = value; }

        /// <summary>
        /// The test object.
        /// </summary>
        protected object Step
        {
            get => step;
            init => step = value;
        }

        /// <summary>
        /// Cast the saved test
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public T GetStep<T>()
        {
            // Any T that the stored object matches succeeds, including a base type or interface; a
            // null Step always throws.
            if (Step is T test)
            {
                return test;
            }

            throw new InvalidOperationException(string.Format(Resources.StepCannotBeCastTo, typeof(T)));
        }
    }
}
