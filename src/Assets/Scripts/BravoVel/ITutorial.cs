/*
 * Callbacks that a tutorial's owner receives when a module is completed or skipped.
 */
namespace BravoVel
{
	public interface ITutorial
	{
		void OnTutorialComplete(BravoVel.Tutorial.Module completedModule);
		void OnTutorialSkip(BravoVel.Tutorial.Module currentModule);
	}
}
