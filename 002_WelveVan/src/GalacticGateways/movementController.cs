namespace GalacticGateways
{
	using UnityEngine;
	using TALNETRO;

	/// <summary>
	/// Drives the two linked ships: held input pulls each ship toward a wall, releasing brings it
	/// back to the centre, and meeting in the middle swaps in the combined sprite.
	/// </summary>
	public class movementController : MonoBehaviour
	{

		private gameMain gm;

		//left and right cube, along with the combo cube
		private GameObject leftCube;
		private GameObject rightCube;
		private GameObject combinationCube;

		//comboing cube vars
		private GameObject comboBeam;
		private Transform comboParticles;
		private ParticleSystem[] comboParts = new ParticleSystem[4];

		//used to determine life and position values
		public bool leftAlive = true;
		public bool rightAlive = true;

		/// <summary>
		/// Ships are clamped to the range -4.15 to 4.15; minPos is never assigned, so it stays 0
		/// and the resting target is the centre.
		/// </summary>
		private float maxPos = 4.15f;
		private float minPos;

		//used for buttons
		private bool leftPress;
		private bool rightPress;
		public int characterNum;

		//link station particle effects
		private ParticleSystem leftSparks, rightSparks;
		private Vector3 leftSparkPos, rightSparkPos;
	
		//used initial position variables
		private Vector3 initPos;

		#region SoundEffect
		private bool _isClickedDownLeft;
		private bool _isClickedDownRight;
		private bool _isShipClosed = false;
		#endregion
	
		//runs forward after being a child of the moving tunnel
		void Start () {
			initPos = transform.position;

			gm = GameObject.Find("Main Camera").GetComponent<gameMain>();
			leftCube = GameObject.Find("Left Ship");
			rightCube = GameObject.Find("Right Ship");
			combinationCube = GameObject.Find("Combination Cube");

			comboBeam = GameObject.Find("Combo Beam");
			comboParticles = comboBeam.transform.Find("Particles").transform;
			for(int i=0; i< 4;i++){
				comboParts[i] = comboParticles.GetChild(i).gameObject.GetComponent<ParticleSystem>();
			}
			leftSparks = GameObject.Find("Left Side Sparks").GetComponent<ParticleSystem>();
			leftSparkPos = leftSparks.transform.localPosition;
			// Parking the sparks at y = -100 marks them as hidden; the code below checks for that
			// with y < -50.
			leftSparks.transform.position = Vector3.up * -100.0f;
			leftSparks.Play();

			rightSparks = GameObject.Find("Right Side Sparks").GetComponent<ParticleSystem>();
			rightSparkPos = rightSparks.transform.localPosition;
			rightSparks.transform.position = Vector3.up * -100.0f;
			rightSparks.Play();

			// Starts inactive; ResetShip turns the object back on when a run begins.
			gameObject.SetActive(false);
		}

		//check for user actions
		void CheckForInput()
		{
			//check for left,a,leftarrow,shift & touch, on the left side
			leftPress = false;
			rightPress = false;

			for (int i = 0; i < Input.touchCount; i++)
			{
				// A touch on the left half of the screen counts as a left press and anything else
				// as a right press; several touches can set both.
				if (Input.GetTouch(i).position.x < Screen.width / 2f)
				{
					leftPress = true;
				}
				else
				{
					rightPress = true;
				}
			}
		
			if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.LeftShift))
			{
				leftPress = true;
			}
		
			if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.RightShift))
			{
				rightPress = true;
			}
		
			#region Sound Effect
			if (!leftPress)
			{
				// Plays only on the frame the press is released, so one sound plays per release
				// rather than every frame.
				if (_isClickedDownLeft)
				{
					AudioManager.Play("GG Turn Right", SoundType.SFX, 0.25f, null, false, false, false, 2.0f, 2.0f, 1f);
				}
				_isClickedDownLeft = false;
			}

			if (!rightPress)
			{
				if (_isClickedDownRight)
				{
					AudioManager.Play("GG Turn Left", SoundType.SFX, 0.25f, null, false, false, false, 2.0f, 2.0f, 1f);
				}
				_isClickedDownRight = false;
			}
			#endregion
		}
		public Vector3[] GetPositions(){
			Vector3[] positions = new Vector3[2];
			positions[0] = leftCube.transform.localPosition;
			positions[1] = rightCube.transform.localPosition;

			return positions;
		}
	
		public Vector3 GetCenterPoint(){
			Vector3 midpoint = leftCube.transform.localPosition + rightCube.transform.localPosition;

			// Divides the sum by 30, not 2, so the camera follows only a fifteenth of the true
			// midpoint. Example: ships at -4.15 and 0 give -0.138.
			midpoint /= 30.0f;
		
			return midpoint;
		}
	
		//used for obstacle collision functionality
		public void KillShip()
		{
			// Both flags clear together, so only the first hit in a run triggers effects and
			// LostGame.
			if (leftAlive && rightAlive)
			{
				gm.ShakeCamera();
				_isShipClosed = false;
				_isClickedDownLeft = false;
				_isClickedDownRight = false;
			
				leftAlive = false;
				rightAlive = false;

				rightSparks.transform.position = Vector3.up * -100.0f;
				leftSparks.transform.position = Vector3.up * -100.0f;

				//effects
				leftCube.GetComponent<playerCube>().Explode();
				rightCube.GetComponent<playerCube>().Explode();

				//disable assets
				leftCube.GetComponent<playerCube>().SetSprite(false, false);
				rightCube.GetComponent<playerCube>().SetSprite(false, false);
				combinationCube.GetComponent<playerCube>().SetSprite(false, false);

				//make combo beam go away
				for(int i=0; i< 4;i++){
					comboParts[i].Stop();
				}
				comboBeam.SetActive(false);

				//let the game main know what happened
				Debug.Log("Loss");
				gm.LostGame();
			}
		}

		//reset the ships and toggle their walls on
		public void ResetShip() 
		{
			//toggle gameobject active state
			gameObject.SetActive(true);

			//reset the character info, in case of a character change
			characterNum = (int) TALNETRO.PlayerProfile.currentCharacter;
			leftAlive = true;
			rightAlive = true;
		
			//toggle lifes
			leftCube.GetComponent<playerCube>().SetSprite(false, true);
			rightCube.GetComponent<playerCube>().SetSprite(false, true);
			combinationCube.GetComponent<playerCube>().SetSprite(true, false);
		
			//reset positon
			rightCube.transform.localPosition = new Vector3(0, rightCube.transform.localPosition.y, rightCube.transform.localPosition.z);
			leftCube.transform.localPosition = new Vector3(0, leftCube.transform.localPosition.y, leftCube.transform.localPosition.z);

			//reset initial player position at the begining of the cycle (due to looped spawning and movement, everything is weird without this reset)
			transform.position = initPos;
		}

		//used for game2 touch, called to make sure game2 doesnt auto start on a touch
		public void ResetClick()
		{
			leftPress = false;
			rightPress = false;
       }

		public bool CheckPressTutorial()
		{
			
			leftPress = false;
			rightPress = false;

			for (int i = 0; i < Input.touchCount; i++)
			{
				if (Input.GetTouch(i).position.x < Screen.width / 2f)
				{
					leftPress = true;
				}
				else
				{
					rightPress = true;
				}
			}

			if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.LeftShift))
			{
				leftPress = true;
			}
		
			if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.RightShift))
			{
				rightPress = true;
			}
           
            // Step 0 accepts only a left press, step 1 only a right press, and later steps need
            // both held.
            if (SceneManager.Instance.CheckTutorial())
            {
	            if (SceneManager.Instance.tutorialStep == 0)
	            {
		            return leftPress && !rightPress;
	            }
	            else if (SceneManager.Instance.tutorialStep == 1)
	            {
		            return rightPress && !leftPress;
	            }
               return leftPress && rightPress;
            }

            return false;
		}
    
		//updates every "frame", rather than "lateframe" due to gamemain relying on any movement results to be processed
		public void HandleMovement(float moveAmt)
		{
			//check inputs when not in the tutorial
			if (!SceneManager.Instance.CheckTutorial() && SceneManager.Instance.tutorialStep == 0)
			{
				CheckForInput();
			}

			//not dead, do movement and color input
			if (leftAlive && rightAlive)
			{
				// The lerp factor grows with tunnel speed. Example: speed 9 gives 4.95 * dt, about
				// 0.08 per frame at 60 fps.
				float MOTION_RATE = gm.speed * 0.55f;
				float WALL_BUFFER = 0.15f;
			
			
				transform.Translate(Vector3.up * moveAmt);

				//A key - left
				//if at the mid point, move both cubes
				if (leftPress)
				{
					//move left cube
					if (leftCube.transform.localPosition.x > -maxPos)
					{
						// The target sits 0.15 past the wall so the lerp actually reaches the
						// clamp value instead of only approaching it.
						leftCube.transform.localPosition = new Vector3(Mathf.Lerp(leftCube.transform.localPosition.x, -maxPos - WALL_BUFFER, MOTION_RATE * Time.deltaTime), leftCube.transform.localPosition.y, leftCube.transform.localPosition.z);

						//check to see if it can be ticked a second (L+R) time
						if (leftCube.transform.localPosition.x < -maxPos)
						{
							leftCube.transform.localPosition = new Vector3(-maxPos, leftCube.transform.localPosition.y, leftCube.transform.localPosition.z);
						}

						#region SoundEffect
						if (!_isClickedDownLeft)
						{
							_isClickedDownLeft = true;
							AudioManager.Play("GG Turn Left", SoundType.SFX, 0.25f, null, false, false, false, 2.0f, 2.0f, 1f);
						}
						#endregion
					}

					//link station sparks
					if (leftCube.transform.localPosition.x <= -maxPos)
					{
						//if the hitbox is offscreen, restore it positoon
						if (leftSparks.transform.position.y < -50)
						{
							// Sparks and the loop sound restart only when coming back from the
							// parked spot, so they start once per wall contact.
							leftSparks.transform.localPosition = leftSparkPos;
						
							//if the sparks arent playing, make them playing
							if (!leftSparks.isPlaying)
							{
								leftSparks.Play();
							}
							if (!AudioManager.IsPlaying("KC Connect Dots FX Loop (Layer 2)", SoundType.SFX))
							{
								AudioManager.PlayLoop("KC Connect Dots FX Loop (Layer 2)", SoundType.SFX, 1.0f, false, 2.0f);
							}
						}
					}
				}
				else
				{
					//push the sparks off screen
					if (leftSparks.transform.position.y > -50)
					{
						leftSparks.transform.position = Vector3.up * -100.0f;
					}
					#region Move left cube to center or right side
					//if the right key is pressed
					if (rightPress && leftCube.transform.localPosition.x <= maxPos)
					{
						leftCube.transform.localPosition = new Vector3(Mathf.Lerp(leftCube.transform.localPosition.x, maxPos + WALL_BUFFER, MOTION_RATE * Time.deltaTime), leftCube.transform.localPosition.y, leftCube.transform.localPosition.z);
						
						//check to see if it can be ticked a second (L+R) time
						if(leftCube.transform.localPosition.x > maxPos){
							leftCube.transform.localPosition = new Vector3(maxPos, leftCube.transform.localPosition.y, leftCube.transform.localPosition.z);
						}
					}
					//no keys are pressed, move the cube to the target position
					//x, move to the given x target, or factor in the outer buffer
					else if (leftCube.transform.localPosition.x < -minPos)
					{
						// The target is past zero so the lerp reaches zero; the clamp below stops
						// it exactly at -minPos.
						leftCube.transform.localPosition = new Vector3(Mathf.Lerp(leftCube.transform.localPosition.x, WALL_BUFFER, MOTION_RATE * Time.deltaTime), leftCube.transform.localPosition.y, leftCube.transform.localPosition.z);

						//check to see if it can be ticked a second (L+R) time
						if (leftCube.transform.localPosition.x > -minPos)
						{
							leftCube.transform.localPosition = new Vector3(-minPos, leftCube.transform.localPosition.y, leftCube.transform.localPosition.z);
						}
					}
					else if (leftCube.transform.localPosition.x > -minPos)
					{
						leftCube.transform.localPosition = new Vector3(Mathf.Lerp(leftCube.transform.localPosition.x, 0- WALL_BUFFER, MOTION_RATE * Time.deltaTime), leftCube.transform.localPosition.y, leftCube.transform.localPosition.z);
                    
						//check to see if it can be ticked a second (L+R) time
						if (leftCube.transform.localPosition.x < -minPos)
						{
							leftCube.transform.localPosition = new Vector3(-minPos, leftCube.transform.localPosition.y, leftCube.transform.localPosition.z);
						}
					}
					#endregion
				}

				//track sparks on the other side, used for easy code duplication
				//D key - right
				if (rightPress)
				{
					//move right cube
					if (rightCube.transform.localPosition.x < maxPos)
					{
						rightCube.transform.localPosition = new Vector3(Mathf.Lerp(rightCube.transform.localPosition.x, maxPos + WALL_BUFFER, MOTION_RATE * Time.deltaTime), rightCube.transform.localPosition.y, rightCube.transform.localPosition.z);

						//check to see if it can be ticked a second (L+R) time
						if (rightCube.transform.localPosition.x > maxPos)
						{
							rightCube.transform.localPosition = new Vector3(maxPos, rightCube.transform.localPosition.y, rightCube.transform.localPosition.z);
						}
						#region SoundEffect
						if (!_isClickedDownRight)
						{
							_isClickedDownRight = true;
							AudioManager.Play("GG Turn Right", SoundType.SFX, 0.25f, null, false, false, false, 2.0f, 2.0f, 1f);
						}
						#endregion
					}
					//link station sparks
					if (rightCube.transform.localPosition.x >= maxPos)
					{
						//if the hitbox is offscreen, restore it positoon
						if (rightSparks.transform.position.y < -50)
						{
							rightSparks.transform.localPosition = rightSparkPos;
                        
						
							//if the sparks arent playing, make them playing
							if (!rightSparks.isPlaying)
							{
								rightSparks.Play();
							}
							if (!AudioManager.IsPlaying("KC Connect Dots FX Loop (Layer 2)", SoundType.SFX))
							{
								AudioManager.PlayLoop("KC Connect Dots FX Loop (Layer 2)", SoundType.SFX, 1.0f, false, 2.0f);
							}
						}
					}
				}
				else
				{
					//push the sparks off screen
					if (rightSparks.transform.position.y > -50)
					{
						rightSparks.transform.position = Vector3.up * -100.0f;
					}
					#region Move right cube to center or left side
					//if the left key is pressed
					if (leftPress && rightCube.transform.localPosition.x >= -maxPos)
					{
						rightCube.transform.localPosition = new Vector3(Mathf.Lerp(rightCube.transform.localPosition.x, -maxPos - WALL_BUFFER, MOTION_RATE * Time.deltaTime), rightCube.transform.localPosition.y, rightCube.transform.localPosition.z);

						//check to see if it can be ticked a second (L+R) time
						if (rightCube.transform.localPosition.x < -maxPos)
						{
							rightCube.transform.localPosition = new Vector3(-maxPos, leftCube.transform.localPosition.y, leftCube.transform.localPosition.z);
						}
					}
					//no keys are held, make the position target smoother
					else if (rightCube.transform.localPosition.x > minPos)
					{
						rightCube.transform.localPosition = new Vector3(Mathf.Lerp(rightCube.transform.localPosition.x, 0 - WALL_BUFFER, MOTION_RATE * Time.deltaTime), rightCube.transform.localPosition.y, rightCube.transform.localPosition.z);

						//check to see if it can be ticked a second (L+R) time
						if (rightCube.transform.localPosition.x < minPos)
						{
							rightCube.transform.localPosition = new Vector3(minPos, rightCube.transform.localPosition.y, rightCube.transform.localPosition.z);
						}
					}
					else if (rightCube.transform.localPosition.x < minPos)
					{
						rightCube.transform.localPosition = new Vector3(Mathf.Lerp(rightCube.transform.localPosition.x, WALL_BUFFER, MOTION_RATE * Time.deltaTime), rightCube.transform.localPosition.y, rightCube.transform.localPosition.z);
					
						//check to see if it can be ticked a second (L+R) time
						if (rightCube.transform.localPosition.x > minPos)
						{
							rightCube.transform.localPosition = new Vector3(minPos, rightCube.transform.localPosition.y, rightCube.transform.localPosition.z);
						}
					}
					#endregion
				}
      
				// Holding both sides opens the ship. The open sound plays once, when the first
				// particle system starts.
				if (leftPress && rightPress)
				{
					//start the ship opening animation if it isnt playing already
					for(int i = 0; i< 4;i++){
						if(!comboParts[i].isPlaying){
							comboParts[i].Play();
						
							if(i == 0){
								//user inputted
								_isShipClosed = false;
								AudioManager.Play("GG ShipOpen",SoundType.SFX, 0.5f, null, false, false, false, 2.0f, 2.0f, 1f);
							
							}
						}
					}
				}
				else
				{
					//start ship closing animation
					for(int i = 0; i< 4;i++){
						// _isShipClosed lets the close sound play only once until the ship is
						// opened again.
						if(comboParts[i].isPlaying && !_isShipClosed){
							//non-user inputted
							_isShipClosed = true;
							AudioManager.Play("GG ShipClose",SoundType.SFX, 0.5f, null, false, false, false, 2.0f, 2.0f, 1f);
						
						}
						comboParts[i].Stop();
					}
				}
			
				//show & hide the right and left ship sprites while hitting the super charge cube
				if (Mathf.Abs(leftCube.transform.localPosition.x - rightCube.transform.localPosition.x) < 0.1f)
				{
					//set the midpoint of the two parts
					if (leftCube.transform.localPosition.x < 0)
					{
						combinationCube.transform.localPosition = leftCube.transform.localPosition;
					}
					else
					{
						combinationCube.transform.localPosition = rightCube.transform.localPosition;
					}
				
					//trigger the sprite visibility
					combinationCube.GetComponent<playerCube>().SetSprite(true, false);
 
					leftCube.GetComponent<playerCube>().SetSprite(false, false);
					rightCube.GetComponent<playerCube>().SetSprite(false, false);
				
					//individual particle properties
					leftCube.GetComponent<playerCube>().SetParticleScale(5);
					rightCube.GetComponent<playerCube>().SetParticleScale(5);
				
					comboBeam.SetActive(false);
				}
				else
				{
					//swap sprites for the combo into left+right
					combinationCube.GetComponent<playerCube>().SetSprite(false, false);

					leftCube.GetComponent<playerCube>().SetSprite(true, false);
					rightCube.GetComponent<playerCube>().SetSprite(true, false);

					//individual particle properties
					leftCube.GetComponent<playerCube>().SetParticleScale(10);
					rightCube.GetComponent<playerCube>().SetParticleScale(10);

					comboBeam.SetActive(true);
					comboBeam.transform.localPosition = Vector3.Lerp(leftCube.transform.localPosition, rightCube.transform.localPosition, 0.5f);
					// The beam's width is the gap as a share of the full range. Example: ships at
					// -4.15 and 4.15 give 8.3 / 8.3 = 1.
					comboBeam.transform.localScale = new Vector3((rightCube.transform.localPosition.x - leftCube.transform.localPosition.x) / (maxPos * 2), 1, 1);
				}
				leftCube.GetComponent<playerCube>().UpdateExpPosition();
				rightCube.GetComponent<playerCube>().UpdateExpPosition();
			}
			
			// The shared loop sound stops only once both sides' sparks are parked.
			if (rightSparks.transform.position.y < -50)
			{
				if (leftSparks.transform.position.y < -50 && AudioManager.IsPlaying("KC Connect Dots FX Loop (Layer 2)", SoundType.SFX))
				{
					AudioManager.StopSound("KC Connect Dots FX Loop (Layer 2)");
				}
			}
		}
	}
}
