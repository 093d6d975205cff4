/*
 * Tree node for parsed XML holding a name, attribute map, parent link, untyped child list and
 * text; GetAttribute returns a default when the attribute is missing.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;


public class XMLNode {
	public String name;
	public Dictionary<String, String>  attributes;
	public XMLNode parentNode;
	public ArrayList childrenList;
	public String nodeText;
	
	public XMLNode() {
		name = String.Empty;
		parentNode = null;
		childrenList = new ArrayList();
		attributes = new Dictionary<String, String>();
		nodeText = String.Empty;
		}
	
	public string GetAttribute(string attributeName, string defaultValue) {
		string ret;
		
		if(attributes.TryGetValue(attributeName, out ret)) {
			return ret;
			}
		return defaultValue;
		}
	}
