/*
 * Turns inspector-set flags and numbers into menu actions. Run checks each field in a fixed order
 * and calls the matching handler. A handler stores the choice in the shared Vars settings, moves
 * ConsoleMenuMgr to another column with count reset to 0, or loads a scene. Several fields can
 * fire in one Run, so a later handler can overwrite the column an earlier one set.
 */
using UnityEngine;

public class RunEvents : MonoBehaviour 
{
	public bool playObj;
	public bool enduroObj;
	public bool optionsObj;
	public int riderNum = 0;
	public int world;
	public int level;
	public int modeNum = 0;
	
	
	private void Run()
	{
		if(playObj)
		{
			PlayGame();
		}
		
		if(enduroObj)
		{
			Enduro();
		}	
		
		if(optionsObj)
		{	
			Options();
		}
		
		// Zero means nothing chosen for rider, mode, world or level; any other value calls the
		// handler.
		if(riderNum != 0)
		{	
			Rider();
		}
		
		if(modeNum != 0)
		{	
			Modes();
		}
		
		if(world != 0)
		{
			World();
		}
		
		if(level != 0)
		{
			Levels();
		}
		
		
	}
	
	
	private void PlayGame()
	{
		print("Play was pressed");
		
		// Rider 0 goes to column 1, while any other stored rider goes to column 2.
		if(Vars.rider == 0)
			ConsoleMenuMgr.column = 1;
		else
			ConsoleMenuMgr.column = 2;
		
		ConsoleMenuMgr.count = 0;
	}
	
	
	private void Enduro()
	{
		print("Enduro X was pressed");
		Application.LoadLevel("MotoX");
	}
	
	
	private void Options()
	{	
		print("Options was pressed");
	}
	
	
	private void Modes()
	{	
		// Mode numbers map to columns this way: 1 to 3, 2 to 4, 3 to 5 and 4 to 2; any other value
		// changes nothing.
		if(modeNum == 1)
		{
			print("EASY PEASY selected");
			ConsoleMenuMgr.column = 3;
			ConsoleMenuMgr.count = 0;
		}
		
		if(modeNum == 2)
		{
		print("EXTREME selected");
		ConsoleMenuMgr.column = 4;
		ConsoleMenuMgr.count = 0;
		}
		
		if(modeNum == 3)
		{
			print("DART MODE selected");
			ConsoleMenuMgr.column = 5;
			ConsoleMenuMgr.count = 0;
		}
		
		if(modeNum == 4)
		{
			print("GHOST RACING selected");
			ConsoleMenuMgr.column = 2;
			ConsoleMenuMgr.count = 0;
		}
		
		
	}
	
	
	private void Rider()
	{	
		print("Rider chosen: " + riderNum);
		Vars.rider = riderNum;
		ConsoleMenuMgr.column = 2;
		ConsoleMenuMgr.count = 0;
	}
	
	
	private void World()
	{
		Vars.world = world;
		print("World: " + Vars.world);
		ConsoleMenuMgr.column = 6;
		ConsoleMenuMgr.count = 0;
	}
	
	private void Levels()
	{
		Vars.level = level;
		print("Level: " + Vars.world + "-" + Vars.level);
		// This reads Vars.world, not the world field, so it uses the value World set earlier in
		// this Run or a previous one; a world of 0 or below loads DartBikers.
		if(Vars.world > 0)
			Application.LoadLevel("Game");
		else
			Application.LoadLevel("DartBikers");
	}
	
	private void Settings()
	{
		Vars.os = "console";
		Vars.control = 5;
		Vars.lang = "EN";
	}

}
