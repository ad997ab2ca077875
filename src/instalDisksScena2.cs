/*
 * Sets up and drives the wheel view of the tuning scene. Start resets the sliders, restores saved
 * slider values from PlayerPrefs, loads the front and rear disk prefabs from Resources and places
 * a disk and a tire kit under each of the four wheel objects, then hands the disks to the painter
 * controller. Each frame Update caches scene objects found by name or tag, moves the wheels
 * sideways by the vilet slider values, saves changed values and spins the wheels at the stage
 * chosen by buttonRotDisk.
 */
using System;
using Grid;
using UnityEngine;
using UnityEngine.UI;


public class instalDisksScena2 : MonoBehaviour
{

    /// <summary>
    /// Resources paths read in Start: pDiskResource for the front wheels, zDiskResource for the
    /// rear.
    /// </summary>
    public string pDiskResource;
    public string zDiskResource;
    /// <summary>
    /// Loaded prefabs, held so FreeDisksResources can tell whether anything was loaded.
    /// </summary>
    protected GameObject pDisk;
    protected GameObject zDisk;


    public bool EnableNewBrakes;
    	public int diskIndex;
	public Text diamText;
	
	public GameObject FL;
   	public GameObject FR;
   	public GameObject BL;
   	public GameObject BR;

   	public SpoilerControl spoilerCon;
   	
   	public Slider viletDiskFront;
	public Slider viletDiskBack;
	public Slider viletDiskAll;
	public Toggle toggleAll;
	public Slider razval;

	public Material CapBackgroundMat;
	public Material CapLogoMat;
	public Material FlangeMat;
	public Material InsideBarrelMat;
	public Material LipMat;
	public Material PinstripeMat;
	public Material SpokeFaceMat;
	public Material SpokeInsertMat;
	public Material WindowMat;

	public RuntimeAnimatorController SpAnim;


	private float speed;
   	private int Nspeed;
   	public GameObject speedImage1;
   	public GameObject speedImage2;
	public GameObject speedImage3;

	public Grid.Grid grid;

	private GameObject dFL;
	private GameObject dFR;
	private GameObject dBL;
	private GameObject dBR;

	public GameObject Stoyka_FL;
   	public GameObject Stoyka_FR;
   	public GameObject Stoyka_BL;
   	public GameObject Stoyka_BR;

   	public float speedRot = 100;

   	public Brakes DefaultBrakes;
   	public Brakes[] brakesCollection = new Brakes[0];
   	public BrandBrakes[] brakesBrands = new BrandBrakes[0];
   	private GameObject tFL;
	private GameObject tFR;
	private GameObject tBL;
	private GameObject tBR;
	
	public GameObject rotMeshFR;
	public GameObject rotMeshFL;
	public GameObject rotMeshBR;
	public GameObject rotMeshBL;
	
	/// <summary>
	/// Starting at float.MinValue lets the first Update see a change, then apply and save the front
	/// and back values. When the toggle is on, Start overwrites prevAllValue.
	/// </summary>
	protected float prevAllValue = float.MinValue;
	protected float prevFrontValue = float.MinValue;
	protected float prevBackValue = float.MinValue;
	
	public GameObject fl,  fr,    bl,   br;
	public GameObject fl_support, fr_support, bl_support, br_support;
	
	public Quaternion[] supportRot = new Quaternion[4];

	public int installedBrakes = 0;
	public bool wasInstall;


	/// <summary>
	/// -1 makes the first frame count as a stage change, so the spoiler is lowered once at stage 0.
	/// </summary>
	public int prevSpeed = -1;


	public BrakesPainter brakesPainter;

	public float allValue;
	public float frontValue;
	public float backValue;
	

	public float viletMinValue = -0.02f;
	public float viletMinCoeff = 50;
	public float viletMaxCoeff = 12.5f;

	/// <summary>
	/// World positions of the tagged FL, FR, BL and BR objects, the base that vilet offsets are
	/// added to.
	/// </summary>
	Vector3 currentBrakesFLPos;
	Vector3 currentBrakesFRPos;
	Vector3 currentBrakesBLPos;
	Vector3 currentBrakesBRPos;

	Vector3 currentRazvalValue;

	/// <summary>
	/// Does nothing unless a prefab is held; the fields are cleared afterwards, so a repeat call
	/// also does nothing.
	/// </summary>
	public void FreeDisksResources()
	{
		if (pDisk != null || zDisk != null)
		{
			Resources.UnloadUnusedAssets();
			pDisk = null;
			zDisk = null;
		}
	}

	void InitShader()
	{

	}

		/// <summary>
		/// Start calls this before restoring saved values, so any key missing from PlayerPrefs
		/// leaves its slider at zero.
		/// </summary>
		public void DropCarValues()
		{
			RootContainer.RC.carContainer.posadkaSlider.value = 0;
			viletDiskAll.value = 0;
			viletDiskFront.value = 0;
			viletDiskBack.value = 0;
		}

    void Start()
    {
		DropCarValues();

		InitShader();

		RootContainer.RC.Tuning.GetTuning();
							
		razval.onValueChanged.AddListener(SetRazval);

		// The result is indexed by the CarWheels enum, and everything after this reads FL, FR, BL
		// and BR.
		GameObject[] wheels = WheelHelper.FindWheels();

		FL = wheels[(int)WheelHelper.CarWheels.FL];
		FR = wheels[(int)WheelHelper.CarWheels.FR];
		BL = wheels[(int)WheelHelper.CarWheels.BL];
		BR = wheels[(int)WheelHelper.CarWheels.BR];

		// Restored values only go onto the sliders; Update reads them on its first frame and moves
		// the wheels.
		if (PlayerPrefs.HasKey("saveViletBack"))
		{
			viletDiskBack.value = PlayerPrefs.GetFloat("saveViletBack");
		}
		if (PlayerPrefs.HasKey("saveViletFront"))
		{
			viletDiskFront.value = PlayerPrefs.GetFloat("saveViletFront");
		}
		if (PlayerPrefs.HasKey("saveViletAll"))
		{
			viletDiskAll.value = PlayerPrefs.GetFloat("saveViletAll");
		}
		// With the combine toggle already on, the loaded front and back offsets stay until the
		// combined slider moves.
		if (toggleAll.isOn)
		{
			prevAllValue = viletDiskAll.value;
		}

		LoadRazval();
						
		diskIndex = 0;
		bool parketnik = false;
		if (PlayerPrefs.HasKey("carSaveJson"))
		{
			// Only the parketnik flag is read, to choose the tire kits; with no save or a null
			// result it stays false.
			CarsButtonsPanel.CarKuzov savedCar = JsonUtility.FromJson<CarsButtonsPanel.CarKuzov>(PlayerPrefs.GetString("carSaveJson"));
			if (savedCar != null)
			{
				parketnik = savedCar.parketnik;
			}
		}

		GameObject[] tiresKits = scaleDiskAction.GetTiresKits(parketnik);
		GameObject toyPref = tiresKits[scaleDiskAction.toyN];
								
		pDisk = Resources.Load(pDiskResource) as GameObject;
		zDisk = Resources.Load(zDiskResource) as GameObject;

		// Both loads happen before either check, and a missing prefab stops Start before any wheel
		// gets a disk.
		if (pDisk == null)
		{
			throw new ArgumentNullException("pDiskResource");
		}

		if (zDisk == null)
		{
			throw new ArgumentNullException("zDiskResource");
		}

		Debug.Log("Init Default Disks");
		// Front wheels get pDisk and rear wheels zDisk. Each wheel also gets a tire kit copy,
		// placed as a child at the wheel's position and rotation. The toyN names are the ones
		// Update searches for.
		GameObject diskFL = Instantiate(pDisk);
		diskFL.name = "diskFL";
		diskFL.transform.parent = FL.transform;
		diskFL.transform.position = FL.transform.position;
		diskFL.transform.rotation = FL.transform.rotation;

		GameObject toysFL = Instantiate(toyPref);
		toysFL.name = "toyNFL";
		toysFL.transform.parent = FL.transform;
		toysFL.transform.position = FL.transform.position;
		toysFL.transform.rotation = FL.transform.rotation;



		GameObject diskFR = Instantiate(pDisk);
		diskFR.name = "diskFR";
		diskFR.transform.parent = FR.transform;
		diskFR.transform.position = FR.transform.position;
		diskFR.transform.rotation = FR.transform.rotation;

		GameObject toysFR = Instantiate(toyPref);
		toysFR.name = "toyNFR";
		toysFR.transform.parent = FR.transform;
		toysFR.transform.position = FR.transform.position;
		toysFR.transform.rotation = FR.transform.rotation;


		GameObject diskBL = Instantiate(zDisk);
		diskBL.name = "diskBL";
		diskBL.transform.parent = BL.transform;
		diskBL.transform.position = BL.transform.position;
		diskBL.transform.rotation = BL.transform.rotation;

		GameObject toysBL = Instantiate(toyPref);
		toysBL.name = "toyNBL";
		toysBL.transform.parent = BL.transform;
		toysBL.transform.position = BL.transform.position;
		toysBL.transform.rotation = BL.transform.rotation;

		GameObject diskBR = Instantiate(zDisk);
		diskBR.name = "diskBR";
		diskBR.transform.parent = BR.transform;
		diskBR.transform.position = BR.transform.position;
		diskBR.transform.rotation = BR.transform.rotation;

		GameObject toysBR = Instantiate(toyPref);
		toysBR.name = "toyNBR";
		toysBR.transform.parent = BR.transform;
		toysBR.transform.position = BR.transform.position;
		toysBR.transform.rotation = BR.transform.rotation;

		GameObject[] disks = new GameObject[] { diskFL, diskFR, diskBL, diskBR };

		DiskPainterController painterController = RootContainer.RC.painterController;

		// Without a painter controller the disks are still placed, but no painters are added.
		if (painterController != null)
		{
			painterController.Painters.Clear();

			foreach (var item in disks)
			{
				var painter = item.AddComponent<DiskPainter>();
				
				painter.Init();
				
				painterController.Painters.Add(painter);
			}

			// Only diskFL is passed to InstallDisk; then DiskInstalled is raised and the painter
			// buttons refresh.
			painterController.InstallDisk(diskFL, true);

			painterController.DiskInstalled.Invoke();

			FindObjectOfType<WheelPainterButtonsContainer>().UpdateButtons();
		}


    }

    /// <summary>
    /// Sets each front wheel to its base position plus frontValue along the wheel's own left axis,
    /// in world units. Example: 0.04 moves it 0.04 units left of the base and -0.02 moves it 0.02
    /// the other way. Because it starts from the base, repeated calls don't add up.
    /// </summary>
    private void UpdateFrontWheelsPos()
	{
		FL.transform.position = 
			(currentBrakesFLPos)
			+ (FL.transform.TransformDirection(Vector3.left) * frontValue);

		FR.transform.position = 
			(currentBrakesFRPos)
			+ (FR.transform.TransformDirection(Vector3.left) * frontValue);
	}

	/// <summary>
	/// Same as the front, with backValue and the rear bases.
	/// </summary>
	private void UpdateRearWheelsPos()
	{
		BL.transform.position = 
			(currentBrakesBLPos) 
			+ (BL.transform.TransformDirection(Vector3.left) * backValue);
		BR.transform.position = 
			(currentBrakesBRPos)
			+ (BR.transform.TransformDirection(Vector3.left) * backValue);
	}

	private void UpdateAllWheelsPos()
	{
		UpdateFrontWheelsPos();
		UpdateRearWheelsPos();
	}

	/// <summary>
	/// В РЕАЛЬНОСТИ ЭТО RAZVAL.
	/// В GUI эта функция крутит колеса вокруг оси Z.
	/// </summary>
	private void UpdateRazval(float angle)
	{
		// Only the world Euler Z changes, to the negated angle, and X and Y are read back and
		// kept. Example: angle 5 gives Z = -5 on all four wheels.
		FL.transform.eulerAngles = new Vector3(FL.transform.eulerAngles.x, FL.transform.eulerAngles.y, -angle);
		FR.transform.eulerAngles = new Vector3(FR.transform.eulerAngles.x, FR.transform.eulerAngles.y, -angle);
		BL.transform.eulerAngles = new Vector3(BL.transform.eulerAngles.x, BL.transform.eulerAngles.y, -angle);
		BR.transform.eulerAngles = new Vector3(BR.transform.eulerAngles.x, BR.transform.eulerAngles.y, -angle);
	}

	/// <summary>
	/// Listener added in Start; each change is applied and saved to saveRazval at once.
	/// </summary>
	private void SetRazval(float angle)
	{
		UpdateRazval(angle);
		PlayerPrefs.SetFloat("saveRazval", angle);
	}

	/// <summary>
	/// The listener is already added, so setting a different razval.value runs SetRazval. The
	/// direct UpdateRazval call covers an unchanged value, which fires no event.
	/// </summary>
	private void LoadRazval()
	{
		if (PlayerPrefs.HasKey("saveRazval"))
		{
			razval.value = PlayerPrefs.GetFloat("saveRazval");
		}
		else
		{
			razval.value = 0f;	
		}
		
		UpdateRazval(razval.value);
	}


	void Update()
	{
		// The vilet ranges follow the x scale of carContainer's parent: min is -scale/50 and max
		// is scale/12.5. Example: scale 1 gives -0.02 to 0.08; scale 2 gives -0.04 to 0.16.
		viletDiskFront.minValue = -RootContainer.RC.carContainer.transform.parent.transform.localScale.x / 50f;
		viletDiskFront.maxValue = RootContainer.RC.carContainer.transform.parent.transform.localScale.x / 12.5f;
		viletDiskBack.minValue = -RootContainer.RC.carContainer.transform.parent.transform.localScale.x / 50f;
		viletDiskBack.maxValue = RootContainer.RC.carContainer.transform.parent.transform.localScale.x / 12.5f;

		if (rotMeshBL == null)
		{        
			if (rotMeshBL == null) rotMeshBL = GameObject.Find("rotMeshBL");
			if (rotMeshFL == null) rotMeshFL = GameObject.Find("rotMeshFL");
			if (rotMeshFR == null) rotMeshFR = GameObject.Find("rotMeshFR");
			if (rotMeshBR == null) rotMeshBR = GameObject.Find("rotMeshBR");
		}

		// Each tagged object is looked up until found. The lines after this read all four without
		// a null check.
		if (fl == null) fl = GameObject.FindGameObjectWithTag("FL");
		if (fr == null) fr = GameObject.FindGameObjectWithTag("FR");
		if (bl == null) bl = GameObject.FindGameObjectWithTag("BL");
		if (br == null) br = GameObject.FindGameObjectWithTag("BR");


		// Only FL's base is compared. When it moves, all four bases are re-read and all wheels
		// repositioned. The first frame passes unless fl sits at the origin.
		if (currentBrakesFLPos != fl.transform.position)
		{
			currentBrakesFLPos = fl.transform.position;
			currentBrakesFRPos = fr.transform.position;
			currentBrakesBLPos = bl.transform.position;
			currentBrakesBRPos = br.transform.position;
			
			UpdateAllWheelsPos();
		}
	
		// Each found stoyka gets a local Z scale of 0.9. While none is found under fl, the whole
		// search repeats every frame.
		if (Stoyka_FL == null)
		{
			Transform[] brakesChild = fl.GetComponentsInChildren<Transform>();
			foreach (Transform child in brakesChild)
			{
				tempFL = FL.transform;
				if(child.gameObject.name.Contains("stoyka")){
					Stoyka_FL = child.gameObject;
					Stoyka_FL.GetComponent<Transform>().localScale = new Vector3(1,1,0.9f);
					break;
				}
			}
			Transform[] brakesChildFR = fr.GetComponentsInChildren<Transform>();
			foreach (Transform child in brakesChildFR)
			{
				if (child.gameObject.name.Contains("stoyka"))
				{
					Stoyka_FR = child.gameObject;
					Stoyka_FR.GetComponent<Transform>().localScale = new Vector3(1, 1, 0.9f);
					break;
				}
			}
			Transform[] brakesChildBL = bl.GetComponentsInChildren<Transform>();
			foreach (Transform child in brakesChildBL)
			{
				if (child.gameObject.name.Contains("stoyka"))
				{
					Stoyka_BL = child.gameObject;
					Stoyka_BL.GetComponent<Transform>().localScale = new Vector3(1, 1, 0.9f);
					break;
				}
			}
			Transform[] brakesChildBR = br.GetComponentsInChildren<Transform>();
			foreach (Transform child in brakesChildBR)
			{
				if (child.gameObject.name.Contains("stoyka"))
				{
					Stoyka_BR = child.gameObject;
					Stoyka_BR.GetComponent<Transform>().localScale = new Vector3(1, 1, 0.9f);
					break;
				}
			}
		}
		
		// Disk and toy objects are looked up by name until found, then cached.
		if (dFL == null)
		{
			dFL = GameObject.Find("diskFL" + diskIndex);
		}
		if (dFR == null)
		{
			dFR = GameObject.Find("diskFR" + diskIndex);
		}
		if (dBL == null)
		{
			dBL = GameObject.Find("diskBL" + diskIndex);
		}
		if (dBR == null)
		{
			dBR = GameObject.Find("diskBR" + diskIndex);
		}

		if (tFL == null)
		{
			tFL = GameObject.Find("toyNFL");
		}
		if (tFR == null)
		{
			tFR = GameObject.Find("toyNFR");
		}
		if (tBL == null)
		{
			tBL = GameObject.Find("toyNBL");
		}
		if (tBR == null)
		{
			tBR = GameObject.Find("toyNBR");
		}
		// With the toggle on, a change of the combined slider overwrites the front and back
		// sliders and is saved, and the lines below apply it in the same frame. With the toggle
		// off, the combined slider is ignored.
		if (toggleAll.isOn)
		{
			allValue = viletDiskAll.value;

			if (allValue != prevAllValue)
			{
				viletDiskFront.value = allValue;
				viletDiskBack.value = allValue;
				PlayerPrefs.SetFloat("saveViletAll", allValue);
				prevAllValue = allValue;
			}
		}
		frontValue = viletDiskFront.value;
		backValue = viletDiskBack.value;

		// The wheels move and PlayerPrefs is written only when a value changes.
		if (frontValue != prevFrontValue)
		{
			UpdateFrontWheelsPos();
			PlayerPrefs.SetFloat("saveViletFront", frontValue);
			prevFrontValue = frontValue;
		}
		if (backValue != prevBackValue)
		{
			UpdateRearWheelsPos();
			PlayerPrefs.SetFloat("saveViletBack", backValue);
			prevBackValue = backValue;
		}

		// Stages 0, 1 and 2 give speeds of 0, 150 and 300 degrees a second, show the matching
		// speed image, and set grid speed 0, 0.75 or 1.5.
		if (Nspeed == 0)
		{
			// setTemp is false once buttonRotDisk has saved the rotations at the start of
			// spinning. Back at stage 0 they are restored once, undoing the spin.
			if (!setTemp)
			{
				FL.transform.rotation = Quaternion.Euler(_tempFLRotZ);
				FR.transform.rotation = Quaternion.Euler (_tempFRRotZ);
				BL.transform.rotation = Quaternion.Euler (_tempBLRotZ);
				BR.transform.rotation = Quaternion.Euler (_tempBRRotZ);
				setTemp = true;
			}
			speed = 0;
			
			if (!speedImage1.activeSelf)
			{
				speedImage1.SetActive(true);
			}
			if (speedImage2.activeSelf)
			{
				speedImage2.SetActive(false);
			}
			if (speedImage3.activeSelf)
			{
				speedImage3.SetActive(false);
			}
			
			grid.currentSpeed = 0;
			// The spoiler goes down on entering stage 0 and up on entering stage 2. prevSpeed
			// limits this to one call per change.
			if (prevSpeed != Nspeed)
			{
				spoilerCon.DownSp();
			}
		}
		else if (Nspeed == 1)
		{
			speed = 150;
			if (speedImage1.activeSelf)
			{
				speedImage1.SetActive(false);
			}

			if (!speedImage2.activeSelf)
			{
				speedImage2.SetActive(true);
			}

			if (speedImage3.activeSelf)
			{
				speedImage3.SetActive(false);
			}
			
			grid.currentSpeed = 0.75f;
		}
		else if (Nspeed == 2)
		{
			if (prevSpeed != Nspeed)
			{
				spoilerCon.UpSp();
			}
			speed = 300;

			if (speedImage1.activeSelf)
			{
				speedImage1.SetActive(false);
			}

			if (speedImage2.activeSelf)
			{
				speedImage2.SetActive(false);
			}

			if (!speedImage3.activeSelf)
			{
				speedImage3.SetActive(true);
			}
			grid.currentSpeed = 1.5f;
		}
		prevSpeed = Nspeed;
		// FL and BL turn about their local right axis, FR and BR about local left, and all four
		// rotMesh objects about right. Example at stage 1 and 60 fps: 150 * 0.0167 is about 2.5
		// degrees a frame.
		if (speed != 0)
		{
			FL.transform.Rotate(Vector3.right * Time.deltaTime * speed);
			FR.transform.Rotate(Vector3.left * Time.deltaTime * speed);
			BL.transform.Rotate(Vector3.right * Time.deltaTime * speed);
			BR.transform.Rotate(Vector3.left * Time.deltaTime * speed);
			rotMeshFL.transform.Rotate(Vector3.right * Time.deltaTime * speed);
			rotMeshFR.transform.Rotate(Vector3.right * Time.deltaTime * speed);
			rotMeshBL.transform.Rotate(Vector3.right * Time.deltaTime * speed);
			rotMeshBR.transform.Rotate(Vector3.right * Time.deltaTime * speed);
		}

	

	}

	private Transform tempFL;
	public Vector3 _tempFLRotZ;
	public Vector3 _tempFRRotZ;
	public Vector3 _tempBLRotZ;
	public Vector3 _tempBRRotZ;
	public bool setTemp = true;

	/// <summary>
	/// Cycles the stage 0, 1, 2, 0. Entering 1 stores each wheel's world rotation for Update to
	/// restore at stage 0. The razval slider is interactable only at stage 0.
	/// </summary>
	public void buttonRotDisk()
	{
		Nspeed++;

		if (Nspeed == 1)
		{
			_tempFLRotZ = FL.transform.rotation.eulerAngles;
			_tempFRRotZ = FR.transform.rotation.eulerAngles;
			_tempBLRotZ = BL.transform.rotation.eulerAngles;
			_tempBRRotZ = BR.transform.rotation.eulerAngles;
			setTemp = false;
		}

		if (Nspeed == 3)
		{
			Nspeed = 0;
		}

		razval.interactable = (Nspeed == 0);
	}

    /// <summary>
    /// setTemp is not cleared, so if the wheels were spinning the next Update restores the saved
    /// rotations.
    /// </summary>
    public void stopRot()
    {
        Nspeed = 0;

        razval.interactable = true;
    }
}
