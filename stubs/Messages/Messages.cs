// Stand-in for the ootii messaging library: the game names its namespace but uses nothing from it.
namespace com.ootii.Messages { }
