/*
 * Makes every child star twinkle in two vertical strips, at x from −6.3 to −4.7 or from 4.7 to
 * 6.3, and y from −8 to 8. Each frame a star's alpha moves by its own speed, down while fading and
 * up otherwise. At zero alpha the star jumps to a new random spot with a new speed, then brightens
 * to 1 and fades again. Speed is per frame, so 0.01 takes 100 frames to go from 1 to 0.
 */
using UnityEngine;

namespace PipeStripes
{
	public class StarField : MonoBehaviour
	{
		private Transform[]	_stars;
		private float[]	_speed;
		/// <summary>
		/// True while a star's alpha is falling.
		/// </summary>
		private bool[]	_fade;

		void Awake()
		{
			_stars	= new Transform[this.transform.childCount];
			_speed	= new float[this.transform.childCount];
			_fade	= new bool[this.transform.childCount];

			for(int i = 0; i < _stars.Length; ++i)
			{
				_stars[i] = this.transform.GetChild(i);

				if(Random.Range(0, 2) == 0)
				{
					_stars[i].transform.localPosition = new Vector3(Random.Range(-6.3f, -4.7f), Random.Range(-8f, 8f), _stars[i].localPosition.z);
				}
				else
				{
					_stars[i].transform.localPosition = new Vector3(Random.Range(4.7f, 6.3f), Random.Range(-8f, 8f), _stars[i].localPosition.z);
				}

				_speed[i] = Random.Range(0.0015f, 0.01f);
				_fade[i] = true;
			}
		}

		void Update () 
		{
			for(int i = 0; i < _stars.Length; ++i)
			{
				if(_fade[i])
				{
					// Children without a SpriteRenderer are skipped and never change direction.
					if(_stars[i].GetComponent<SpriteRenderer>() != null)
					{
						Color _color = _stars[i].GetComponent<SpriteRenderer>().color;
						_color.a -= _speed[i];
						_stars[i].GetComponent<SpriteRenderer>().color = _color;

						// The star is relocated only while fully transparent, so the jump is never
						// seen.
						if(_color.a <= 0.0f)
						{
							_fade[i] = false;
							if(Random.Range(0, 2) == 0)
							{
								_stars[i].transform.localPosition = new Vector3(Random.Range(-6.3f, -4.7f), Random.Range(-8f, 8f), _stars[i].localPosition.z);
							}
							else
							{
								_stars[i].transform.localPosition = new Vector3(Random.Range(4.7f, 6.3f), Random.Range(-8f, 8f), _stars[i].localPosition.z);
							}
							_speed[i] = Random.Range(0.0015f, 0.01f);
						}
					}

				}
				else
				{
					if(_stars[i].GetComponent<SpriteRenderer>() != null)
					{
						Color _color = _stars[i].GetComponent<SpriteRenderer>().color;
						_color.a += _speed[i];
						_stars[i].GetComponent<SpriteRenderer>().color = _color;

						if(_color.a >= 1.0f)
						{
							_fade[i] = true;
						}
					}
				}
			}
		}
	}
}
