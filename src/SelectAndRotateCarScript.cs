/*
 * Car picker that keeps only the current car active. Next and Prev wrap around the list, and
 * SetCar picks a car by object name. Each change sends the car's 1-based position and its config
 * to SelectCarUIController, then resets the rotation. The rotate flags turn the group one degree
 * per frame until StopRotate.
 */
using UnityEngine;
using System.Collections.Generic;
using NorriLix;

public class SelectAndRotateCarScript : Singleton<SelectAndRotateCarScript>
{
	public List<GameObject> carObjList = new List<GameObject>();
	public GameObject carGroups;
	public GameObject currentCar;
	
	bool isRotateLeft;
	bool isRotateRight;

	CarConfig carCF;

	void Start ()
	{
		carGroups.transform.localEulerAngles = Vector3.zero;
		// Needs a non-empty list; the first car starts as current.
		currentCar = carObjList[0];

		for(int i =0 ; i < carObjList.Count ; i++){
			if(i == 0){
				carObjList[i].SetActive(true);
			}
			else{
				carObjList[i].SetActive(false);
			}
		}
	}
	
	void Update ()
	{
		if(isRotateLeft){
			carGroups.transform.localEulerAngles += Vector3.up;
		}
		else if(isRotateRight){
			carGroups.transform.localEulerAngles -= Vector3.up;
		}
	}

	public void RotateLeft(){
		isRotateLeft = true;
		isRotateRight = false;
	}
	
	public void StopRotate(){
		isRotateLeft = false;
		isRotateRight = false;
	}
	
	public void RotateRight(){
		isRotateLeft = false;
		isRotateRight = true;
	}

	public string currentCarId{
		get{
			if(currentCar == null)
				return carObjList[0].name;
			else
				return currentCar.name;
		}
	}
	
	public void SetCar(string _carId){
		// Names must match exactly; an unknown id leaves the current car unchanged.
		foreach (GameObject item in carObjList) {
			if(item.name == _carId){
				UpdateCar(item);
				break;
			}
		}
	}
	
	public void NextCar(){
		// With 3 cars, index 2 wraps to 0. If currentCar is not in the list, IndexOf returns -1,
		// so Next lands on index 0 and Prev on the last car.
		int index = carObjList.IndexOf(currentCar);
		index += 1;
		if(index >= carObjList.Count){
			UpdateCar(carObjList[0]);
		}
		else {
			UpdateCar(carObjList[index]);
		}
	}
	
	public void PrevCar(){
		int index = carObjList.IndexOf(currentCar);
		index -= 1;
		if(index < 0){
			UpdateCar(carObjList[carObjList.Count - 1]);
		}
		else {
			UpdateCar(carObjList[index]);
		}
	}

	void UpdateCar(GameObject _carObj){
		// The config is loaded on the first change and then reused.
		GetCarConfig();
		
		currentCar.SetActive(false);
		currentCar = _carObj;
		// 1-based position for the UI; for example, the third car reports 3 out of Count.
		int index = carObjList.IndexOf(currentCar) + 1;
		SelectCarUIController.Instance.PickCar(index, carObjList.Count);
		SelectCarUIController.Instance.SetConfig(carCF.GetCarDataById(_carObj.name));
		currentCar.SetActive(true);
		carGroups.transform.localEulerAngles = Vector3.zero;
	}

	void GetCarConfig(){
		if(carCF == null)
			carCF = Local.GetConfig(typeof(CarConfig)) as CarConfig;
	}
}
