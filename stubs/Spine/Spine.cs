// Stand-in for the Spine runtime: the game names its namespaces but uses nothing from them.
namespace Spine.Unity { }
