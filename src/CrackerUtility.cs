using UnityEngine;

/// <summary>
/// Picks distinct cells on a 6 by 6 grid around the camera for cracker positions.
/// </summary>
public class CrackerUtility
{
	public int noOfCracker = 5;

	bool isInit;
	float orthographicSize, offsetY = -250f;
	Transform cameraTransform;
	float xDivision, yDivision;
	float yShortCalc, xShortCalc;

	public void Setup(Camera orthoCamera)
	{
		orthographicSize = orthoCamera.orthographicSize;
		cameraTransform = orthoCamera.transform;

		float scaledPixelHeight = orthographicSize * 2f;
		// Example: an orthographic size of 600 gives 1200 and 800.
		float scaledPixelWidth = orthographicSize / 3f * 4f;

		xDivision = scaledPixelWidth * 0.7f / 5;
		yDivision = scaledPixelHeight * 0.34f / 5;

		xShortCalc = scaledPixelWidth * 0.7f / 2;
		yShortCalc = scaledPixelHeight * 0.34f + offsetY;

		isInit = true;
	}

	public Vector3[] CrackerPoints(Camera orthoCamera, int crackerNo)
	{
		if (!isInit)
		{
			Setup(orthoCamera);
		}

		// Only filled slots are checked, so all 36 cells are usable, and a crackerNo above 36
		// loops forever.
		Vector2[] genValues = new Vector2[crackerNo];
        Vector3[] allowedPositions = new Vector3[crackerNo];

		int crackerPointIndex = 0;
		int recursion = 0;

		while (crackerPointIndex < crackerNo)
		{
			Vector2 coordinates = new Vector2(Random.Range(0, 6), Random.Range(0, 6));
			if (System.Array.IndexOf(genValues, coordinates, 0, crackerPointIndex) < 0)
			{
				genValues[crackerPointIndex] = coordinates;
				// With size 600, xDivision is 112 and xShortCalc is 280, so cell x = 5 lands 280
				// right of the camera. yShortCalc is 408 - 250 = 158.
				allowedPositions[crackerPointIndex] = 
					new Vector3(coordinates.x * xDivision - xShortCalc + cameraTransform.position.x, 
					            coordinates.y * yDivision - yShortCalc + cameraTransform.position.y, 0);
				crackerPointIndex++;
			}
			recursion++;
		}

		return allowedPositions;
    }
}
