/*
 * Two parallel contact records, one holding phone numbers and one holding emails, turn a first and
 * last name plus a list into a display name and '|'- and '$&$'-delimited strings. Both classes
 * build every string fresh on each property read and cache nothing.
 */
using UnityEngine;

#pragma warning disable 0219
#pragma warning disable 0414
#pragma warning disable 0168

public class PhoneContactList
{
	public string fName;
	public string lName;
	public string[] phones;

	public string name{
		get{
			string name = fName + " " + lName; 
			// Only an exact single-space first name drops it: fName " " and lName "B" give "B",
			// but an empty fName still gives " B".
			if(fName == " "){
				name = lName;
			}else if(lName == " ") {
				name = fName;
			}
			return name;			
		}
	}
	public string nameAndLast{
		get{
			string data = fName + "|" + lName;
			return data;
		}
	}
	public string nameAndLastAndData{
		get{
			string data = fName + "|" + lName;
			if(phones.Length > 0){
				string phone = string.Empty;
				for (int i = 0; i < phones.Length; ++i) {
					if(i == phones.Length - 1){
						phone += phones[i];
					}else{
						phone += phones[i] + ",";
					}
				}
				// The joined phone list is appended twice, e.g. phones {"1","2"} give
				// "A|B$&$1,2$&$1,2". phones must be non-null, since Length is read first.
				data += "$&$" + phone + "$&$" + phone;
			}else{
				data += "$&$@$&$-";
			}
			return data;
		}
	}	
}

public class EmailContactList
{
	public string fName;
	public string lName;
	public string[] emails;

	public string name{
		get{
			string name = fName + " " + lName; 
			if(fName == " "){
				name = lName;
			}else if(lName == " ") {
				name = fName;
			}
			return name;			
		}
	}
	public string nameAndLast{
		get{
			string data = fName + "|" + lName;
			return data;
		}
	}
	public string nameAndLastAndData{
		get{
			string data = fName + "|" + lName;
			if(emails.Length > 0){
				string em = string.Empty;
				for (int i = 0; i < emails.Length; ++i) {
					if(i == emails.Length - 1){
						em += emails[i];
					}else{
						em += emails[i] + ",";
					}
				}
				data += "$&$" + em + "$&$-" ;
			}else{
				data += "$&$@$&$-";
			}
			return data;
		}
	}
}
