/*
 * Slides race images across a carousel: the chosen sprite goes onto the next pooled image and
 * slides to the centre while the previous image slides off to one side. imgList and imgRectTrf are
 * parallel queues rotated together, so the same position always pairs an image with its rect.
 * Update advances a shared lerp time from 0 to 1 at speed units per second.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MoveRaceAnimationScript : Singleton<MoveRaceAnimationScript>{
	RectTransform currentRect;
	Image currentImg;
	Vector2 startCurrentImgPos;

	RectTransform lastRect;
	Image lastImg;
	Vector2 startLastImgPos;

	public List<Image> imgList = new List<Image>();
	public List<RectTransform> imgRectTrf = new List<RectTransform>();
	
	bool isMoveLeft = false;
	bool isMoveRight = false;
	float cntTime = 0;
	
	/// <summary>
	/// Horizontal offset used for the off-screen start and end positions.
	/// </summary>
	float outScreenPos = 647;

	public int speed = 4;

	// Use this for initialization
	void Start () {
		// The first pooled image starts as the centred one and moves to the back of the queue.
		currentImg = imgList[0];
		currentRect = imgRectTrf[0];

		imgList.RemoveAt(0);
		imgList.Add(currentImg);

		imgRectTrf.RemoveAt(0);
		imgRectTrf.Add(currentRect);

	}
	
	// Update is called once per frame
	void Update () {
		if (isMoveLeft) {
			cntTime += Time.deltaTime * speed;
			// The outgoing image leaves toward the left while the incoming one lerps to the
			// centre.
			lastRect.anchoredPosition = Vector2.Lerp(startLastImgPos, Vector2.left * outScreenPos, cntTime);
			currentRect.anchoredPosition = Vector2.Lerp(startCurrentImgPos, Vector2.zero, cntTime);
			
			if(cntTime >= 1){
				isMoveLeft = false;
			}
		} else if (isMoveRight) {
			cntTime += Time.deltaTime * speed;
			lastRect.anchoredPosition = Vector2.Lerp(startLastImgPos, Vector2.right * outScreenPos, cntTime);
			currentRect.anchoredPosition = Vector2.Lerp(startCurrentImgPos, Vector2.zero, cntTime);
			
			if(cntTime >= 1){
				isMoveRight = false;
			}
		}
	}

	public void MoveLeft(Sprite _spr){
		SetupCurrentImg();
		currentImg.sprite = _spr;

		// When reversing mid-slide, cntTime and the new image's position are left as they are, so
		// the new slide resumes from the current progress.
		if (!isMoveRight) {
			currentRect.anchoredPosition = Vector2.right * outScreenPos;
			cntTime = 0;
		}
		
		startLastImgPos = lastRect.anchoredPosition;
		startCurrentImgPos = currentRect.anchoredPosition;
		
		isMoveLeft = true;
		isMoveRight = false;
	}
	
	public void MoveRight(Sprite _spr){
		SetupCurrentImg ();
		currentImg.sprite = _spr;

		if (!isMoveLeft) {
			currentRect.anchoredPosition = Vector2.left * outScreenPos;
			cntTime = 0;
		}
		
		startLastImgPos = lastRect.anchoredPosition;
		startCurrentImgPos = currentRect.anchoredPosition;
		
		isMoveLeft = false;
		isMoveRight = true;
	}

	/// <summary>
	/// Rotates both queues in step: the current image becomes the last one and the head of the pool
	/// becomes current.
	/// </summary>
	void SetupCurrentImg(){
		lastImg = currentImg;
		lastRect = currentRect;

		currentImg = imgList [0];
		currentRect = imgRectTrf [0];
		
		imgList.RemoveAt (0);
		imgList.Add (currentImg);
		
		imgRectTrf.RemoveAt (0);
		imgRectTrf.Add (currentRect);
	}
}
