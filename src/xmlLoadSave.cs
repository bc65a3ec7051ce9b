/*
 * Public-field classes that XmlSerializer writes and reads for a recorded tutorial: a titled list
 * of entries, each with timing, positions and numbers.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;    



namespace MusicMatrix
{
        [System.SerializableAttribute]  
	public class tutorialInfotest
	{
		public long startTimeMs;
	}



        [System.SerializableAttribute]  
	public class tutorialInfo
	{
		
public int state = 0;		
public long startTimeMs;
public string widgetToProcess;
public string startAction;

public float xStartPos;
public float yStartPos;
public float lengthTimeMs;
public float xEndPos;
public float yEndPos;
public List <float> val;

public string endAction;

public float xPos;
public float yPos;



		/// <summary>
		/// Start and end positions both begin at (x, y), and state -1 marks the entry unfinished
		/// until finishEntry sets it to 0.
		/// </summary>
		public void init( string w, string a, float x, float y, long time)
		{
			val = new List <float>();
			widgetToProcess = w;
			startAction = a;
			jConsole.WriteLine("setting time to:" + time);
                        
			startTimeMs = time;
			lengthTimeMs =0;
			xPos = x;
			xStartPos = x;
			yPos = y;
			yStartPos = y;
			xEndPos = x;
			yEndPos = y;
			state = -1;
		}

	}




        [System.SerializableAttribute]  
	public class tutorialInfoList
	{
		public string title;
		public string info;
		public List<tutorialInfo> tList;

	}
}
