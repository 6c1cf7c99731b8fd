/*
 * Sorts Multiplier objects by world position in descending order. Larger x comes first, ties go to
 * larger y and then larger z. It returns 0 only when all three coordinates match, so x 5 sorts
 * before x 2.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiplierSorter : IComparer<Multiplier>
{
	public int Compare (Multiplier m1, Multiplier m2)
	{		
		if (m1.transform.position.x > m2.transform.position.x)
		{
			return (-1);
		}
		else if (m1.transform.position.x < m2.transform.position.x)
		{
			return (1);
		}
		else
		{
			if (m1.transform.position.y > m2.transform.position.y)
			{
				return (-1);
			}
			else if (m1.transform.position.y < m2.transform.position.y)
			{
				return (1);
			}
			else
			{
				if (m1.transform.position.z > m2.transform.position.z)
				{
					return (-1);
				}
				else if (m1.transform.position.z < m2.transform.position.z)
				{
					return (1);
				}
				else
				{
					return (0);
				}
			}			
		}
	}
}
