/*
 * Seeds PlayerPrefs on first launch: when saveCarJson is absent, Start writes a default car record
 * and a default disk record as JSON strings under saveCarJson and saveDiskJson, so code reading
 * those keys finds a value. Update does nothing.
 */
using UnityEngine;

public class SavePP : MonoBehaviour {


	// Use this for initialization
	void Start () {
		if (!PlayerPrefs.HasKey("saveCarJson"))
		{
			SetDefaultPP();
		}	
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Only saveCarJson is checked, so an existing car entry without saveDiskJson leaves the disk
	/// key unset; both keys are written together only when the car key is missing.
	/// </summary>
	private void SetDefaultPP()
	{
		string defaultCarJson = "{\"marks_id\":25671,\"id\":25671,\"name\":\"Regera I'15\",\"bundle\":\"https://api.carviewer.example/storage/bundles/25671\",\"bundleAndr\":\"https://api.carviewer.example/storage/bundlesAndr/25671\",\"OEMWheel\":{\"OEM_wheel_id\":9848,\"OEM_wheel_minD\":20,\"OEM_wheel_maxD\":20,\"bundleOEM\":\"https://api.carviewer.example/storage/disks/9848\",\"udateOEM\":1502449450,\"bundleOEMAndr\":\"https://api.carviewer.example/storage/disksAndr/9848\",\"udateOEMAndr\":1502952832},\"Salon\":{\"bundleIOS\":\"\",\"udateIOS\":\"1506683711\",\"bundleAndr\":\"\",\"udateAndr\":\"1506683711\"},\"size_len\":0.0,\"size_width\":0.0,\"size_height\":0.0,\"front_os\":\"0\",\"rear_os\":\"0\",\"front_indent\":\"0\",\"front2rear\":\"0\",\"image\":\"https://api.carviewer.example/storage/images/thumbs/cxy/57/25671/610208-300-150.png\",\"udate\":\"1506683711\",\"parketnik\":false,\"interior\":true,\"tuningId\":0,\"isTuning\":false}";
		PlayerPrefs.SetString("saveCarJson", defaultCarJson);
		// The disk id matches the OEM wheel id inside the default car record, so both defaults
		// describe the same wheel.
		string defaultDiskJson = "{\"id\":9848,\"mader_id\":1683,\"mader_name\":\"OEM\",\"bundle\":\"https://api.carviewer.example/storage/disks/9848\",\"bundleAndr\":\"https://api.carviewer.example/storage/disksAndr/9848\",\"iscustom\":false,\"metod\":\"ALLOY\",\"forged\":\"1\",\"model\":\"KOENIGSEGG REGERA 2016\",\"colname\":\"\",\"colname2\":\"\",\"isconf\":true,\"udate\":1506686415,\"minD\":20,\"maxD\":20,\"minW\":0,\"maxW\":0,\"image\":{\"id\":\"1858609\",\"src\":\"https://api.carviewer.example/storage/images/thumbs/cxy/44/9848/1858609-150-150.png\",\"title\":\"\",\"width\":\"150\",\"height\":\"150\",\"udate\":\"1502454779\"}}";
		PlayerPrefs.SetString("saveDiskJson", defaultDiskJson);
	}

}
