/*
 * Loads per-language string tables from an XML asset and serves lookups through a static instance.
 * Awake parses the XML, picks the language from the saved preference or the system locale with en
 * as fallback, saves it and loads its table; ChangeLanguage switches and saves later.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using UnityEngine;


public class Translator : MonoBehaviour {
  public TextAsset xml;
  public string language = "en";
  [HideInInspector]    public string     languageOrig = "en";
  
  Dictionary<String,Dictionary<String,String>> translationsDictionary = new Dictionary<String,Dictionary<String,String>>();
  Dictionary<String,String> languageDictionary = new Dictionary<String,String>();
  
  /// <summary>
  /// Set in Awake and cleared in OnDestroy, so Instance is null before Awake or after destruction.
  /// </summary>
  protected static Translator instance = null;
  public static Translator Instance
  {
    get{
      return instance;
      }
    }
  
  
  /**
	 * Read game language based on the active language in OS, mapping Italian explicitly
	 * 
	 */
  public static string GetLocaleLanguage() {

    Debug.Log("LOCALE ****** Application.systemLanguage " + (Application.systemLanguage.ToString()).ToLower());
    Debug.Log("LOCALE ****** System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName " + (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName ));
    // Italian is detected from the systemLanguage enum name; every other case uses the current
    // culture's two-letter ISO code.
    if ( (Application.systemLanguage.ToString()).ToLower().Equals( "italian" )) {
      return "it";
      }
    
    return System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
    }
  
  
  protected void ParseXML(string text) {
    XMLParser parser = new XMLParser();
    // Expects the first parsed child to be a root whose children are language elements with an id
    // attribute, each holding one element per text key.
    XMLNode rootNode =  parser.Parse(text).childrenList[0] as XMLNode;
    
    translationsDictionary =  new Dictionary<String,Dictionary<String,String>>();
    
    foreach(XMLNode languageNode in rootNode.childrenList){
      string languageName =   languageNode.attributes["id"];
      
      Dictionary<String,String>  innerDict = new Dictionary<String,String>();
      foreach(XMLNode textNode in languageNode.childrenList){
        // Add throws if a key name repeats within one language.
        innerDict.Add(textNode.name, textNode.nodeText);
        }
      
      translationsDictionary.Add(languageName,innerDict);
      
      }
    
    
    }
  
  public string GetText(string identifier) {
    if(languageDictionary.ContainsKey(identifier)) {
      return languageDictionary[identifier];
      }
      // A missing key returns the identifier in angle brackets, e.g. "title" gives "<title>".
      return "<" + identifier + ">";
    }
  
  public void ChangeLanguage(string lang) {
    language = lang;
    // Throws if lang has no entry in the parsed XML.
    languageDictionary = translationsDictionary[language];
    
    PlayerPrefs.SetString("lang", language);
    }
  
  void Awake() {
    instance = this;
    
    ParseXML(xml.text);
    
    
    // An empty saved value means no preference yet, so the OS locale is used.
    if(PlayerPrefs.GetString("lang", String.Empty) == String.Empty  ) {
      language = Translator.GetLocaleLanguage();
      if(language != null  ) {
        language = language.ToLower();
        }
      }
    else language = PlayerPrefs.GetString("lang");
    
    
    Debug.Log("LOCALE *** GetLocaleLanguage = " +language);
    
    string[] supportedLanguages = { "en", "it" };
    
    bool found = false;
    for(int i = 0; i < supportedLanguages.Length; i++) {
      if(language.Equals(supportedLanguages[i])) {
        found = true;
        }
      else {
        }
      }
    // Anything other than en or it becomes en, e.g. a French locale yields en.
    if(!found) {
      language = "en";
      }
    
    
    
    languageOrig = language;
    
    PlayerPrefs.SetString("lang", language);
    // The chosen language must exist in the XML, else this throws.
    languageDictionary = translationsDictionary[language];
    }
  
  
  void OnDestroy() {
    instance = null;
    }
  }
