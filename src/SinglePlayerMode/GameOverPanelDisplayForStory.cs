/*
 * An empty subclass used as the result panel for story mode.
 */
using UnityEngine;

namespace SinglePlayerMode{
	public class GameOverPanelDisplayForStory : GameOverPanelDisplay
	{
		
	}

}
