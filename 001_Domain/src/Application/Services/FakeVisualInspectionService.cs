using System.Collections.Generic;
using System.Threading;
using Domain.Models;
using Domain.Models.VisualInspections;

namespace Domain.Application.Services
{
    /// <summary>
    /// For testing only.
    /// </summary>
    public class FakeVisualInspectionService : IVisualInspectionService
    {
        /// <summary>
        /// The only store behind the service; it is assigned once, in the constructor.
        /// </summary>
        private List<VisualInspection> visualInspections;

        public FakeVisualInspectionService()
        {
            // Each entry calls GetFirstInstructions again, so no two inspections share the same
            // instruction array.
            visualInspections = new List<VisualInspection>
            {
                new("Name 1", "Description 1", GetFirstInstructions()),
                new("Name 2", "Description 1", GetFirstInstructions()),
                new("Name 3", "Description 1", GetFirstInstructions()),
                new("Name 4", "Description 1", GetFirstInstructions())
            };
        }

        public IEnumerable<VisualInspection> GetAll(Device device)
        {
            // Fixed one-second block on every call, before the list is returned.
            Thread.Sleep(1000);
            return visualInspections;
        }

        /// <summary>
        /// Builds a fresh three-level tree on each call: two first-level entries, the first holding
        /// two second-level entries with eight and one third-level items, and the second holding
        /// one entry with a single item.
        /// </summary>
        private static IEnumerable<FirstLevelInstruction> GetFirstInstructions()
        {
            return new[]
            {
                new FirstLevelInstruction("Instruction 1", new[]
                {
                    new SecondLevelInstruction("Sub Instruction 1", new[]
                    {
                        new ThirdLevelInstruction("Sub sub instruction"),
                        new ThirdLevelInstruction("Sub sub instruction"),
                        new ThirdLevelInstruction("Sub sub instruction"),
                        new ThirdLevelInstruction("Sub sub instruction"),
                        new ThirdLevelInstruction("Sub sub instruction"),
                        new ThirdLevelInstruction("Sub sub instruction"),
                        new ThirdLevelInstruction("Sub sub instruction"),
                        new ThirdLevelInstruction("Sub sub instruction")
                    }),
                    new SecondLevelInstruction("Sub Instruction 2", new[]
                    {
                        new ThirdLevelInstruction("Sub sub instruction")
                    })
                }),
                new FirstLevelInstruction("Instruction 1", new[]
                {
                    new SecondLevelInstruction("Sub Instruction 1", new[]
                    {
                        new ThirdLevelInstruction("Sub sub instruction")
                    })
                })
            };
        }

        public void Save(VisualInspection visualInspection, Device device)
        {
            // Adds without checking for duplicates, so the same instance can appear twice.
            visualInspections.Add(visualInspection);
        }

        public void Delete(VisualInspection visualInspection, Device device)
        {
            // List.Remove drops only the first item equal to the argument, and does nothing if
            // there is no match.
            visualInspections.Remove(visualInspection);
        }
    }
}
