/*
 * Static helpers for fading in, shuffling, counting, small recursive sequences, logging arrays and
 * setting state on game objects or their label and sprite components. The setters first pass their
 * optional Hashtable through CleanArgs, which turns null into an empty table, converts int and
 * double values to float and makes every key a string. They then read an optional "childName"
 * entry to act on that named child instead of the target itself.
 */
using UnityEngine;
using System.Collections;

public static class Utils 
{
	public static void FadeOut( GameObject gameObject, float time )
	{
		// Color is a struct, so the changed copy must be assigned back to the material to take
		// effect.
		Color c = gameObject.renderer.material.color;
		c.a = 0.0f;
		
		// Set an alpha as 0.0f, and tween that to normal!.
		gameObject.renderer.material.color = c;
		iTween.FadeTo( gameObject, 1.0f, time );
	}
	
	public static void Shuffle( string[] texts )
	{
		int i;
		for( i = 0; i < texts.Length; i++ )
        {
            string temp = texts[i];
			// Range with int bounds excludes the maximum, so position i swaps with a random index
			// from i to the end, shuffling the array in place.
			int randomIndex = UnityEngine.Random.Range( i, texts.Length );
            texts[i] = texts[randomIndex];
            texts[randomIndex] = temp;
        }
	}
	
	public static int CountValid( int[] arrays )
	{
		int count = 0;
		foreach( int element in arrays )
		{
			if( element > 0 )
				count++;
		}

		return count;
	}
	
	public static int Fibonacci( int value )
	{
		// Expects value of at least 1; e.g. Fibonacci(5) = Fibonacci(4) + Fibonacci(3) = 3 + 2 =
		// 5.
		if( value == 1 || value == 2 )
			return 1;
		
		return Fibonacci( value - 1 ) + Fibonacci( value - 2 );
	}
	
	public static int IncreaseSequence( int value )
	{
		if( value == 1 )
			return 1;
		
		// Adds value-1 down to 1 onto the base 1, e.g. 4 gives 3 + 2 + 1 + 1 = 7, which is 1 +
		// value*(value-1)/2.
		return ( value - 1 ) + IncreaseSequence ( value - 1 );
	}
	
	public static void LogArray( string[] arrays )
	{
		string s = string.Empty;
		foreach( string sEach in arrays )
		{
			s += sEach + " ";
		}
		
		Debug.Log( s );
	}

	public static void LogIntArray( int[] arrays )
	{
		string s = string.Empty;
		
		for( int i = 0; i < arrays.Length; i++ )
		{
			s += arrays[i].ToString() + " ";
			
			// A line break follows every fourth number, only for arrays longer than four; eight
			// values print as two rows of four.
			if( i % 4 == 3 && arrays.Length > 4 )
			{
				s += "\n";
			}
		}
		
		Debug.Log( s );
	}
	
	public static int FindIndex( string[] arrays, string value )
	{
		for( int i = 0; i < arrays.Length; i++ )
		{
			if( arrays[i] == value )
			{
				return i;
			}
		}
		
		return -1;
	}
	
	// To enable or disable the specified box collider.
	public static void SetColliderStatus( GameObject target, bool status, Hashtable args = null )
	{
		args = CleanArgs( args );
		
		BoxCollider box = null;
		if( args.Contains( "childName" ) )
		{
			box = target.transform.FindChild( args["childName"].ToString() ).gameObject.GetComponent<BoxCollider>();
		}
		else
		{
			box = target.GetComponent<BoxCollider>();
		}
		
		if( box )
		{
			box.enabled = status;
		}
	}
	
	// To enable or disable the specified game object.
	public static void SetStatus( GameObject target, bool status = true, Hashtable args = null )
	{
		args = CleanArgs( args );
		
		GameObject targetChild = null;
		if( args.Contains( "childName" ) )
		{
			targetChild = target.transform.FindChild( args["childName"].ToString() ).gameObject;
		}
		else
		{
			targetChild = target;
		}
		
		if( targetChild )
		{
			targetChild.SetActive( status );
		}
	}
	
	public static void SetPosition( GameObject target, Hashtable args )
	{
		args = CleanArgs( args );
		
		Vector3 pos = target.transform.localPosition;
		
		if( args.Contains( "x" ) )
		{
			// This unboxing cast to float relies on CleanArgs having already turned int and double
			// values into float.
			pos.x = (float)(args["x"]);
		}
		
		if( args.Contains( "y" ) )
		{
			pos.y = (float)(args["y"]);
		}
		
		target.transform.localPosition = pos;
	}
	
	public static void SetText( GameObject target, string text, Hashtable args = null )
	{
		args = CleanArgs( args );
		
		// Locate the game object with child UILabel name.
		UILabel label = null;
		if( args.Contains( "childName" ) )
		{
			label = target.transform.FindChild( args["childName"].ToString() ).gameObject.GetComponent<UILabel>();
		}
		else
		{
			label = target.GetComponent<UILabel>();
		}
		
		if( label )
		{
			label.text = text;
		}
		else
		{
			Debug.LogWarning( "Utils: can not get the UILabel from the passing game object" );
		}
	}
	
	public static void SetSprite( GameObject target, string spriteName, Hashtable args = null )
	{
		args = CleanArgs( args );
		
		UISprite sprite = null;
		if( args.Contains( "childName" ) )
		{
			sprite = target.transform.FindChild( args["childName"].ToString() ).gameObject.GetComponent<UISprite>();
		}
		else
		{
			sprite = target.GetComponent<UISprite>();
		}
		
		if( sprite )
		{
			sprite.spriteName = spriteName;
		}
		else 
		{
			Debug.LogWarning( "Utils: can not get the UISprite from the passing game object" );
		}
	}
	
	public static Hashtable CleanArgs( Hashtable args )
	{
		// Turn into an empty hash table, if nothing is assigned.
		if( args == null )
		{
			return new Hashtable();	
		}
		
		// Entries are copied first because the next loop writes into args, and a Hashtable cannot
		// be changed while it is enumerated.
		Hashtable argsCopy = new Hashtable( args.Count );
		Hashtable argsCleaned = new Hashtable( args.Count );
		
		// To copy the passing hashtabel data.
		foreach( DictionaryEntry item in args )
		{
			argsCopy.Add( item.Key, item.Value );
		}
		
		// To turn all of the "int" or "double" value as "float" value.
		foreach( DictionaryEntry pair in argsCopy )
		{
			if( pair.Value.GetType() == typeof( int ) )
			{
				float floatVal = (float)(int)pair.Value;
				
				// This writes back into the caller's own table, so the caller sees the float
				// values too.
				args[pair.Key] = floatVal;
			}
			
			if( pair.Value.GetType() == typeof( double ) )
			{
				float floatVal = (float)(double)pair.Value;
				
				args[pair.Key] = floatVal;	
			}
		}
		
		// To turn all of the key as string-feed.
		foreach( DictionaryEntry pair in args )
		{
			// Keys with the same ToString text would make Add throw.
			argsCleaned.Add( pair.Key.ToString(), pair.Value );
		}
		
		args = argsCleaned;
		
		return args;
	}
}
