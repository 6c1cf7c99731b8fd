/*
 * Its Start and Update hooks do nothing; it binds GameEngineAutoplay to this type.
 */
using UnityEngine;

public class Autoplay : GameEngineAutoplay<Autoplay>
{	
	void Start()
	{
	}
	
	void Update()
	{			
	}
}
