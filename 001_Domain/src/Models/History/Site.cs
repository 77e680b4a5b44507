/*
 * Immutable record naming a site and the tested objects it holds.
 */
using Common;

namespace Domain.Models.History;
public record Site(string Name, IEnumerable<TestedObject> TestedObjects);
