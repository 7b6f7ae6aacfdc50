/*
 * Interprets data-driven game events: it filters an event against the current equipment, card and
 * enemy context, checks its reflection-based conditions, applies its effects and runs its
 * IF/ELSEIF/ELSE action list. Conditions and effects name a class and a member as strings.
 * GetClassMethodParams splits those strings, and the resolved FieldInfo, PropertyInfo or
 * MethodInfo is stored back on the condition or effect so later runs skip the lookup. Target
 * instances come from shared state such as Player.current, Game.current and
 * CombatManager.combatList, and CacheManager holds named string values that effects read and
 * write.
 */
using System; 
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;
using System.Linq;

public static class GameEventManager
{	
	static FieldInfo setFieldInfo = null;
	
	/// <summary>
	/// Passes the event on to the unfiltered Evaluate only when every criterion matches. For each
	/// enum pair, a wildcard on either side (all, or none for useage) matches anything; otherwise
	/// the two values must be equal. A null enemyTypes list skips the enemy check, and an event
	/// with an empty subType accepts any subType.
	/// </summary>
	public static void Evaluate(GameEvent ev, EEquipmentState state,EEquipmentType type,
		EEquipmentUseage  useage,ECardCategory target, List<EnemyType> enemyTypes,string subType){

		if(ev!=null ){
			if(ev.state== EEquipmentState.all || state== EEquipmentState.all || ev.state == state){
				if(ev.type==EEquipmentType.all || type==EEquipmentType.all || ev.type == type){
					if(ev.useage==EEquipmentUseage.none || useage==EEquipmentUseage.none || ev.useage == useage){
						if(ev.target==ECardCategory.all || target==ECardCategory.all || ev.target == target){
							// Passes when any listed enemy's name equals the event's enemyType or
							// when the event uses EEnemyType.All; an empty, non-null list fails
							// unless the event uses All.
							if(enemyTypes == null || (enemyTypes !=null && (enemyTypes.Any(t=>t.name.Equals(ev.enemyType)) || ev.enemyType == EEnemyType.All))){
								if(string.IsNullOrEmpty(ev.subType) || ev.subType == subType ){
									Evaluate(ev);
								}
							}
						}
					}
				}
			}
		
		}
	}
	/// <summary>
	/// Works in three stages: the event's own parameterConditions gate everything, then its
	/// parameterEffects apply, then its eventActions run in order.
	/// </summary>
	public static void Evaluate(GameEvent ev){
		if(ev !=null){
			bool effectApplies=true;
			if(ev.parameterConditions !=null){
				Debug.Log("Checking Card Conditions");
				// The top-level call uses the NONE operation, so the conditions are ANDed and
				// checking stops at the first false one.
				effectApplies = (bool)CheckParameters(ev.parameterConditions,null);
				if(!effectApplies){
					return;
				}
			}

			if(ev.parameterEffects !=null){
				ApplyParameterEffects(ev.parameterEffects,null);
			}

			// Reads the action list as chains. An IF starts a new chain and resets its match flag,
			// an ELSEIF is tried only while no earlier branch of the chain has matched, and an
			// ELSE runs if none did. ALWAYS and NONE actions run unconditionally and leave the
			// chain state alone. Example: [IF false, ALWAYS, ELSEIF true, ELSE] applies the ALWAYS
			// action, then the ELSEIF, and skips the ELSE.
			if(ev.eventActions!=null){
				bool conditionBlock=false;
				bool ifClauseApplies=false;
				EventAction ea =null;
				for(int i=0;i<ev.eventActions.Length;i++){
					ea = ev.eventActions[i];
					if(ea.logicalOp == EventAction.ELogicalOp.ALWAYS){
						ApplyOutcome(ea);
					}
					else if(ea.logicalOp == EventAction.ELogicalOp.IF){
						conditionBlock = true;
						ifClauseApplies=false;
						if(CheckConditions(ea)){
							ifClauseApplies = true;
							ApplyOutcome(ea);
						}

					}
					else if(ea.logicalOp == EventAction.ELogicalOp.ELSEIF){
						if(!conditionBlock){
							Debug.LogError("No preceding IF - invalid ELSEIF");
						}
						else if(!ifClauseApplies){
							if(CheckConditions(ea)){
								ifClauseApplies = true;
								ApplyOutcome(ea);
							}
						}
					}
					else if(ea.logicalOp == EventAction.ELogicalOp.ELSE){
						if(!ifClauseApplies){
							if(!conditionBlock){
								Debug.LogError("No preceding IF - invalid ELSE");
							}
							else{
								ApplyOutcome(ea);
							}

						}
					}
					else if(ea.logicalOp == EventAction.ELogicalOp.NONE){
						ApplyOutcome(ea);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns true when the action has no conditions; otherwise its conditions are ANDed with
	/// early exit under the default NONE operation.
	/// </summary>
	public static bool CheckConditions(EventAction ea){
		if(ea.parameterConditions!=null &&!(bool)CheckParameters(ea.parameterConditions,null)){
			return false;
		}
		return true;
	}
	public static void ApplyOutcome(EventAction ea){
		if(ea.parameterEffects !=null){
			ApplyParameterEffects(ea.parameterEffects,null);
		}
	}

	/// <summary>
	/// Evaluates a list under the operation of the parent that contains it. It returns a bool for
	/// comparison and logical operations and a double for PLUS, MINUS, MULTIPLY and DIVIDE. Under
	/// comparison or arithmetic operations the children are operands read by GetIntOperand.
	/// Otherwise each child is resolved through reflection, or, when it has children of its own, by
	/// recursing with its own combinationOperation. Example: GREATER_THAN over [PLUS over literals
	/// 2 and 3, literal 4] gives 5 &gt; 4, which is true.
	/// </summary>
	private static  object CheckParameters(ParameterCondition[] conditions, object ob
		,ParameterCondition.ECombinationOp parentOperation = ParameterCondition.ECombinationOp.NONE){
		object result = true;
		if(parentOperation == ParameterCondition.ECombinationOp.GREATER_THAN){
			// Comparison operations need exactly two operands; any other count logs an error and
			// yields false.
			if(conditions.Length!=2){
				Debug.LogError("CheckParameters had a GREATER_THAN with " + conditions.Length +" conditions, needs exactly 2");
				return false;
			}
			double a = GetIntOperand(conditions,ob,0);
			double b = GetIntOperand(conditions,ob, 1);
			return a > b;
		}
		else if(parentOperation == ParameterCondition.ECombinationOp.LESS_THAN){
			if(conditions.Length!=2){
				Debug.LogError("CheckParameters had a LESS_THAN with " + conditions.Length +" conditions, needs exactly 2");
				return false;
			}
			double a = GetIntOperand(conditions,ob,0);
			double b = GetIntOperand(conditions,ob, 1);
			Debug.Log(a + " " + b);
			return a < b;

		}
		else if(parentOperation == ParameterCondition.ECombinationOp.LESS_THAN_OR_EQUAL){
			if(conditions.Length!=2){
				Debug.LogError("CheckParameters had a LESS_THAN_OR_EQUAL with " + conditions.Length +" conditions, needs exactly 2");
				return false;
			}
			double a = GetIntOperand(conditions,ob,0);
			double b = GetIntOperand(conditions,ob, 1);
			return a <= b;
			
		}
		else if(parentOperation == ParameterCondition.ECombinationOp.GREATER_THAN_OR_EQUAL){
			if(conditions.Length!=2){
				Debug.LogError("CheckParameters had a GREATER_THAN_OR_EQUAL with " + conditions.Length +" conditions, needs exactly 2");
				return false;
			}
			double a = GetIntOperand(conditions,ob,0);
			double b = GetIntOperand(conditions,ob, 1);
			return a >= b;
		}
		else if(parentOperation == ParameterCondition.ECombinationOp.EQUALS){
			if(conditions.Length!=2){
				Debug.LogError("CheckParameters had a EQUALS with " + conditions.Length +" conditions, needs exactly 2");
				return false;
			}
			double a = GetIntOperand(conditions,ob,0);
			double b = GetIntOperand(conditions,ob, 1);
			return a==b;
		}
		else if(parentOperation == ParameterCondition.ECombinationOp.NOT_EQUAL){
			if(conditions.Length!=2){
				Debug.LogError("CheckParameters had a NOT_EQUAL with " + conditions.Length +" conditions, needs exactly 2");
				return false;
			}
			double a = GetIntOperand(conditions,ob,0);
			double b = GetIntOperand(conditions,ob, 1);
			return a!=b;
		}
		else if(parentOperation == ParameterCondition.ECombinationOp.PLUS){
			// Arithmetic folds left over all operands, so MINUS over [10, 3, 2] gives 5 and DIVIDE
			// over [20, 2, 5] gives 2.
			double total = 0;
			for(int i =0;i< conditions.Length;i++){
				total+= GetIntOperand(conditions,ob, i);
			}
			return total;
		}
		else if(parentOperation == ParameterCondition.ECombinationOp.MINUS){
			double total = GetIntOperand(conditions,ob, 0);
			for(int i =1;i< conditions.Length;i++){
				total-= GetIntOperand(conditions,ob, i);
			}
			return total;
		}
		else if(parentOperation == ParameterCondition.ECombinationOp.MULTIPLY){
			double total = GetIntOperand(conditions,ob, 0);
			for(int i =1;i< conditions.Length;i++){
				total*= GetIntOperand(conditions,ob, i);
			}
			return total;
		}
		else if(parentOperation == ParameterCondition.ECombinationOp.DIVIDE){
			double total = GetIntOperand(conditions,ob, 0);
			for(int i =1;i< conditions.Length;i++){
				total/=    GetIntOperand(conditions,ob, i);
			}
			return total;
		}
		else{
			if(conditions==null){
				return result;
			}
			List<bool> results = new List<bool>();
			for(int i = 0; i< conditions.Length;i++){
				ParameterCondition pc =conditions[i];
				// Must run before ResolveCondition, which depends on the fieldInfo or propInfo
				// this stores on the condition.
				TryCacheLookupData(pc,ob);
				//Get Sub  conditions
				bool subResult=false;
				if(pc.parameterConditions !=null){
					subResult =(bool)CheckParameters(pc.parameterConditions,ob,pc.combinationOperation);
				}
				else{
					subResult = ResolveCondition(pc,ob);
				}

				results.Add(subResult);

				//Exit early
				if(!subResult && parentOperation == ParameterCondition.ECombinationOp.NONE){
					break;
				}
				
			}
			// An empty result list counts as true. Only NONE stops early; AND, OR and NOT evaluate
			// every child. AND and NONE combine results with &&, OR with ||, and NOT ANDs the
			// results and then negates them, so NOT over [true, false] gives true.
			bool output = results.Count == 0 || results[0];
			for(int i= 1; i< results.Count;i++){
				if(parentOperation == ParameterCondition.ECombinationOp.AND || parentOperation == ParameterCondition.ECombinationOp.NONE){
					output = output && results[i];
				}
				else if(parentOperation == ParameterCondition.ECombinationOp.OR){
					output = output || results[i];
				}
				else if(parentOperation == ParameterCondition.ECombinationOp.NOT){
					output = output && results[i];
				}
			}
			result = parentOperation == ParameterCondition.ECombinationOp.NOT ? !output : output;
		}
		return result;

	}


	/// <summary>
	/// Reads one operand as an int and returns it as a double. A child that has its own conditions
	/// is evaluated recursively and passed through Convert.ToInt32, which rounds to nearest with
	/// ties to even. A nested DIVIDE of 7 by 2 gives 3.5 and becomes 4, and a nested comparison's
	/// bool becomes 1 or 0. Otherwise only the first argument counts. It is matched by exact
	/// runtime type, so an unmatched type, or a condition with no arguments, gives 0.
	/// </summary>
	static double GetIntOperand(ParameterCondition[] conditions,object ob,int position ){
		int result = 0;
		if(conditions[position].parameterConditions !=null){
			result=Convert.ToInt32(CheckParameters(conditions[position].parameterConditions,ob,conditions[position].combinationOperation));
		}
		else if(conditions[position].arguments!=null){	
			int val = 0;
			BaseArgument arg =conditions[position].arguments[0];
			
			if(arg.GetType()== typeof(RandomVal)){
				RandomVal rv = arg as RandomVal;
				// The int overload of Random.Range excludes its maximum, so the +1 makes max
				// inclusive: min 1 and max 6 give 1 to 6.
				val = UnityEngine.Random.Range((int)rv.min,(int)rv.max+1);
			}
			else if(arg.GetType() == typeof(CachedVal)){
				CachedVal cv = arg as CachedVal;
				val = Convert.ToInt32(GetCached(cv));
			}
			else if(arg.GetType() == typeof(DiceVal)){
				DiceVal dv = arg as DiceVal;
				val = Convert.ToInt32(GetDice(dv));
			}
			else if(arg.GetType() == typeof(FieldVal)){
				// Reads the condition's own field description; the argument object only selects
				// this branch.
				val =Convert.ToInt32(GetOtherField(conditions[position].field,ob,typeof(int)));
			}
			else if(arg.GetType() == typeof(LiteralVal)){
				val =  int.Parse((arg as LiteralVal).val);
			}

			result = val;
		}
		else{
			Debug.Log("GetIntOperand - failed to parse argument");
		}
		return result;
	}

	/// <summary>
	/// Compares one member against an expected value. The instance comes from the singleton that
	/// matches the member's class when that class is Player, CardBase, Game or PlayerEquipment. For
	/// any other class the passed ob is used, which is null from top-level calls, so only static
	/// members can be read there.
	/// </summary>
	static bool ResolveCondition(ParameterCondition cond, object ob){
		// Get target
		object targetField;
		Type targetValType = null;
		if(string.IsNullOrEmpty(cond.fieldName)){
			Debug.LogError("cond fieldName is Null " + cond + " " + ob);
		}
		object[] classData = GetClassMethodParams(cond.target,cond.fieldName);
		if(classData.Length==4){
			targetValType = (System.Type) classData[0];
		}

		if(targetValType == typeof(Player)){
			ob = Player.current;
		}
		else if(targetValType == typeof(CardBase)){
			ob = Game.current.GetGameCard();
		}
		else if(targetValType == typeof(Game)){
			ob = Game.current;
		}
		else if(targetValType == typeof(PlayerEquipment)){
			ob = Game.current.currentEquipment;
		}
		// targetValType is replaced by the member's declared type, which decides how the expected
		// value is parsed below.
		if(cond.fieldInfo == null){
			if(cond.propInfo == null){
				Debug.LogError("CONDITION: " + ob + " does not have field named: " + cond.fieldName);
				return false;
			}
			else{
				targetValType = cond.propInfo.PropertyType ;
				targetField = cond.propInfo.GetValue(ob,null);
			}

		}
		else{
			targetValType = cond.fieldInfo.FieldType;
			targetField =  cond.fieldInfo.GetValue(ob);
		}
	
			if(targetField ==  null){
				Debug.LogError("field: " + cond.fieldName + " on "  + ob + " is null");
				return false;
			}
			else{
				IComparable targetFieldComparable =  targetField as IComparable;
				bool actionResult=false;

				IComparable targetCondition = null;

				try{
					// Takes the expected value, in priority order, from a random roll, another
					// member read through GetOtherField, a stored targetOb, or the text in val.
					// Only the text is cached: it is parsed once into targetOb, so later runs take
					// the targetOb branch and ignore any change to val.
					if(cond.random!=null){
						 targetCondition = GetRandom(cond.random) as IComparable;
					}
					else if(cond.field !=null){
						targetCondition = GetOtherField(cond.field,ob,targetValType) as IComparable;
					}
					else if(cond.targetOb!=null){
						targetCondition = cond.targetOb as IComparable;
					}
					else {
						// Enum members compare against Enum.Parse of the name in val, and other
						// types use Convert.ChangeType, so an int field with val "3" compares
						// against 3.
						if(targetValType.IsEnum){
							targetCondition =(IComparable) Enum.Parse(targetValType,cond.val);
						} 
						else{
							targetCondition = Convert.ChangeType(cond.val,targetValType) as IComparable;
						}
						cond.targetOb = targetCondition;
					}
					// CompareTo throws when the two boxed values have different types; the catch
					// logs the error and leaves the result false.
					switch(cond.comparison){
						case(ParameterCondition.EComparison.NOT_EQUAL): 
							actionResult = !(targetFieldComparable.CompareTo(targetCondition)==0);
							break;
						case(ParameterCondition.EComparison.EQUALS):
							actionResult = targetFieldComparable.CompareTo(targetCondition)==0;
							break;
						case(ParameterCondition.EComparison.LESS_THAN):
							actionResult = targetFieldComparable.CompareTo(targetCondition)<0;
							break;
						case(ParameterCondition.EComparison.LESS_THAN_OR_EQUAL):
							actionResult = targetFieldComparable.CompareTo(targetCondition)<=0;
							break;
						case(ParameterCondition.EComparison.GREATER_THAN):
							actionResult = targetFieldComparable.CompareTo(targetCondition)>0;
							break;
						case(ParameterCondition.EComparison.GREATER_THAN_OR_EQUAL):
							actionResult = targetFieldComparable.CompareTo(targetCondition)>=0;
							break;
						default:
							Debug.LogError("effect on " +ob+" field: "+cond.fieldName + ": Unsupported comparison: " + cond.comparison);
							break;
					}
				}
				catch(Exception e){
					Debug.LogError(" - Error comparing " + cond.fieldName + " to '" + cond.val + "' "+ targetFieldComparable +  " " 
								+ cond.comparison + " " + targetCondition + "\n" + e);
				}
			

				if(!actionResult){
					return false;
				}
			}
		return true;

	}
	/// <summary>
	/// Looks up the member on the class named by target, trying a field first and then a property,
	/// and stores whichever is found on the condition. Once one is stored the lookup is skipped.
	/// </summary>
	static void TryCacheLookupData(ParameterCondition cond, object ob){

		if(string.IsNullOrEmpty(cond.fieldName)){
			return;
		}
		object[] classData = GetClassMethodParams(cond.target,cond.fieldName);
		Type classType = (Type)classData[0];
		if(cond.fieldInfo == null && cond.propInfo ==null){
			cond.fieldInfo = classType.GetField(classData[1].ToString());
			if(cond.fieldInfo==null){
				cond.propInfo = classType.GetProperty(classData[1].ToString());
			}
		}
				

	}
	
	/// <summary>
	/// Splits a class spec and a member spec, each written as Name or Name[args], and returns four
	/// entries: the Type, the member name, the argument array or null, and the bracketed class
	/// argument or null. Example: "Enemy[2]" with "Damage[3,4]" gives Enemy, "Damage", {"3","4"},
	/// "2". Spaces are stripped from the member spec only. Type.GetType with a bare name only
	/// searches the calling assembly and the core library.
	/// </summary>
	static object[] GetClassMethodParams(string className, string memberSpec =""){
		memberSpec = memberSpec.Replace(" ",string.Empty);
		string[] splitParam = className.Split(new char[] { '[',']' });
		Type classType = Type.GetType(splitParam[0]);
		object template = null;
		if(splitParam.Length>1){
			template = splitParam[1];
		}
		object methodName= new object();
		object[] methodParamArray =null;
		string[] memberNameParts = memberSpec.Split(new char[] { '[',']' });
		if(memberNameParts.Length>1){
			methodName = memberNameParts[0];
			string[] split = memberNameParts[1].Split(new char[] { ','});
			if(split.Length>1){
				methodParamArray = split;
			}
			else{
				 methodParamArray = new object[]{memberNameParts[1]};
			}
		}
		else{
			methodName = memberSpec;
		}
		return new object[]{classType, methodName, methodParamArray, template};
	}

	
	/// <summary>
	/// Applies each effect in order. For each one it resolves the target class and member, caches
	/// the member on the effect, and skips the effect unless its position is All or equals
	/// CombatManager.currentPosition. It then picks the target instances, produces a value and
	/// hands one EffectCached per target to ExecuteEffects.
	/// </summary>
	static void ApplyParameterEffects(ParameterEffect[] effects,object ob){
	
	if(effects==null){
		return;
	}
	for(int i=0;i<effects.Length;i++){
		//Get Target Type
		Type targetObType = null;
		ParameterEffect effect = effects[i];
		FieldInfo field = effect.fieldInfo;
		PropertyInfo prop = effect.propInfo;
		MethodInfo method = effect.methodInfo;
		object[] methodParams = new object[]{   };
		method =null;
		object targetParam = null;
		List<object> within = new List<object>();
		within.Add(ob);
		Type outputType=null;

	// Rewrites the name on the effect itself, so this and every later run treat it as
	// PlayerEquipment.
	if(effect.target=="Equipment"){
		//temp convert to player equipment
		effect.target= "PlayerEquipment";
	}
		

		if(!string.IsNullOrEmpty(effect.target) && string.IsNullOrEmpty(effect.fieldName)){ 
			//got class not no field value
			object[] data =GetClassMethodParams(effect.target,string.Empty);
			if(data[0]!=null){
				targetObType = (System.Type)data[0];
			}
			if(data[3]!=null){
				targetParam = data[3];
			}
		}
		else if(!string.IsNullOrEmpty(effect.target) && !string.IsNullOrEmpty(effect.fieldName)){ 
			//got both class and fieldname
			object[] data =GetClassMethodParams(effect.target,effect.fieldName);
			if(data[0]!=null){
				targetObType = (Type)data[0];
			}
			if(data[3]!=null){
				targetParam = data[3];
			}
			// Looks up the member only when none is cached. It tries a field, then a property,
			// then a method, and keeps the first one found.
			if(targetObType!=null && method==null && field == null && prop==null){
			
				
				//Get Target Field, method or property
				
				if(data[1] != null){
					field = targetObType.GetField(data[1].ToString());
				}
				if(field == null){
					if(data[1] != null)
						prop = targetObType.GetProperty(data[1].ToString());
					if(prop ==null){
						method = targetObType.GetMethod(data[1].ToString());
						if(data[2]!=null){
						methodParams = (object[])data[2];
						}
						// A missing member skips the effect only when the effect carries a cached
						// value. Otherwise processing continues without a member, so the sound,
						// animation, message and similar branches still run.
						if(method == null){
							if(effect.cached !=null){
								Debug.LogError("EFFECT: " +ob+" does not have field named: " + effect.fieldName);
								continue;
							}
						}
						else{
							effect.methodInfo = method;
						}
					}
					else{
						effect.propInfo=prop;
					}
				}
				else {
					effect.fieldInfo=field;
				}
			}

		}
		//Dont apply if position doesnt match?
		if(effect.position == EEnemyPosition.All || effect.position == CombatManager.currentPosition){

		
		//Get targetOb (Player/Current card etc for effect)
		
		if(targetObType == typeof(Player)){
			ob = Player.current;
			within[0] = ob;
		}
		else if(targetObType == typeof(Enemy)){
			// Picks enemy targets from CombatManager.combatList using the bracketed class
			// argument. With no argument the target is the current card; otherwise the argument is
			// tried as an ECardCategory name, then as a case-insensitive combatant name, then as a
			// zero-based index. For a category or name, useage selects all matches, the first or
			// the last. For an index, first takes that combatant and all takes it and every later
			// one, so "Enemy[1]" among four combatants gives combatants 1, 2 and 3.
			int index = 0 ;
			if(targetParam == null){
				ob = Game.current.currentCard;
				within[0] = ob;
			}
			else if(Enum.IsDefined(typeof(ECardCategory),(string)targetParam) && CombatManager.combatList.Exists(e=>e.category.Equals((ECardCategory)Enum.Parse(typeof(ECardCategory),targetParam.ToString())))){
				Debug.Log("Target: " + effect.target + " " + targetParam);
				if(effect.useage == ETargetUseage.all){
					within = CombatManager.combatList.FindAll(e=>e.category.Equals((ECardCategory)Enum.Parse(typeof(ECardCategory),targetParam.ToString()))).ConvertAll(e=>(object)e);
				}
				else if (effect.useage == ETargetUseage.first){
					ob = CombatManager.combatList.First(e=>e.category.Equals((ECardCategory)Enum.Parse(typeof(ECardCategory),targetParam.ToString())));
					within[0] = ob;
				}
				else if (effect.useage == ETargetUseage.last){
					ob = CombatManager.combatList.Last(e=>e.category.Equals((ECardCategory)Enum.Parse(typeof(ECardCategory),targetParam.ToString())));
					within[0] = ob;
				}
			}
			else if(CombatManager.combatList.Exists(e=>e.name.ToLower().Equals(targetParam.ToString().ToLower()))){
				Debug.Log("Target: " + effect.target + " " + targetParam);
				if(effect.useage == ETargetUseage.all){
					within = CombatManager.combatList.FindAll(e=>e.name.ToLower().Equals(targetParam.ToString().ToLower())).ConvertAll(e=>(object)e);
				}
				else if (effect.useage == ETargetUseage.first){
					ob = CombatManager.combatList.First(e=>e.name.ToLower().Equals(targetParam.ToString().ToLower()));
					within[0] = ob;
				}
				else if (effect.useage == ETargetUseage.last){
					ob = CombatManager.combatList.Last(e => e.name.ToLower().Equals(targetParam.ToString().ToLower()));
					within[0] = ob;
				}
			}
			else if(int.TryParse(targetParam.ToString(),out index) && index<CombatManager.combatList.Count){
				Debug.Log("Target: " + effect.target + " " + targetParam);
				if(effect.useage == ETargetUseage.all){
					within.Clear();
					for(int index2 = index; index2<CombatManager.combatList.Count;index2++){
						within.Add(CombatManager.combatList[index2]);
					}
				}
				else if (effect.useage == ETargetUseage.first){
					ob = CombatManager.combatList[index];
					within[0] = ob;
				}
			}
			else{
				// When nothing matches, within still holds the incoming ob, so the effect runs
				// once against it.
				Debug.Log("Target: " + effect.target + " " + targetParam +" not found");
			}
			if(ob!=null&&ob is CardBase){
				CacheManager.Set("Target",LocalisationManager.Text(((CardBase)ob).name));
			}
		}
		else if(targetObType == typeof(Game)){
			ob = Game.current;
			within[0] = ob;
		}
		else if(targetObType == typeof(PlayerEquipment)){
			Debug.Log("is Player Equipment " +Game.current.currentEquipment.name);
			ob = Game.current.currentEquipment;
			within[0] = ob;
		}
		else{
			//in case of using this as a method call
			ob=null;
			within[0] = ob;
		}
	

		//Get target val object or generate raw value for operation
			
			if(field != null){
				// outputType is the member's declared type and selects the arithmetic in
				// GetOtherField and ExecuteEffects; it stays null for method targets.
				outputType = field.FieldType;
			}
			if(prop!=null){
				outputType = prop.PropertyType;
			}
			// Value sources are exclusive and checked in order. The later branches (animation,
			// sound, achievement, message, buff, spawn) act at once or queue work on
			// BufferManager, and leave val as the effect's literal val.
			object val = effect.val;
		
			if(effect.field != null){
				val = GetOtherField(effect.field,ob,outputType);
			}
			else if (effect.random !=null){
				val = GetRandom(effect.random);
			}
			else if (effect.dice !=null){
				val = GetDice(effect.dice);
			}
			else if (effect.cached !=null){
				val = GetCached(effect.cached);
			}
			else if(effect.animation!=null){
				BufferManager.Add(new AnimationCached(effect.animation.name, effect.animation.type, effect.animation.duration));
			}
			else if(effect.sound!=null){
				BufferManager.Add(new SoundCached(effect.sound.name, effect.sound.loop,effect.sound.volume));
			}
			else if(effect.achievement!=null){
				BufferManager.Add(new AchievementCached(effect.achievement));
			}
			else if(effect.actionMessage!=null){
				string msg = LocalisationManager.Text(effect.actionMessage.GetLocalisedText());
				BufferManager.Add(new MessageCached(msg,effect.actionMessage.refresh,effect.delay));
			}
			else if(effect.eventBuff!=null){
				Player.current.ApplyBuff(effect.eventBuff);
			}
			else if (effect.eventSpawn!=null){
				Game.current.AddCardsToDeck(effect.eventSpawn);
			}
			// Every target gets the same value, so with useage all a random or dice value is
			// rolled once and shared by all selected enemies.
			foreach(object targetOb in within){
				EffectCached cache = new EffectCached(effect,method,methodParams,prop,field,targetOb,outputType,val,targetObType);
				ExecuteEffects(cache);
			}
		}
	}
	
}

	/// <summary>
	/// Carries out one prepared effect on one target, after publishing the value under "Value" in
	/// CacheManager. FUNCTION invokes a method found by name and SET assigns the converted value.
	/// Every other operator reads the current value, combines it through ApplyOperation and writes
	/// the result back, which needs a non-null target.
	/// </summary>
	public static void ExecuteEffects(EffectCached cachedEffect){
		ParameterEffect effect = cachedEffect.effect;
		MethodInfo method = cachedEffect.method;
		object[] methodParams = cachedEffect.methodParams;
		PropertyInfo prop = cachedEffect.prop;
		FieldInfo field = cachedEffect.field;
		object ob = cachedEffect.ob;
		Type targetType = cachedEffect.targetType;
		object val = cachedEffect.val;
		Type type = cachedEffect.type;

		if(val!=null){
			CacheManager.Set("Value",""+val);
		}
		
		if(effect.op == ParameterEffect.EOperator.FUNCTION){
			// The call shape depends on what is present. With arguments from the member spec, the
			// method receives two arguments: the argument array and the value. With only a value
			// it receives that value, and otherwise it receives nothing. Invoke throws when the
			// method's parameters do not match the shape used.
			MethodInfo m = type.GetMethod(method.Name);
			if(methodParams !=null && methodParams.Length >0){
				m.Invoke(ob,new object[]{methodParams,val});
			}
			else if(val!=null){
				m.Invoke(ob,new object[]{val});
			}
			else{
				m.Invoke(ob,new object[]{ });
			}
		}
		else if(effect.op == ParameterEffect.EOperator.SET){
			if(prop!=null){
				prop.SetValue(ob,Convert.ChangeType(val,targetType),null);
			}
			else if(field !=null){
				// Enum fields are set by parsing the value's text as a member name; other types
				// use Convert.ChangeType, so the text "5" sets an int field to 5.
				if(targetType.IsEnum){
					field.SetValue(ob,Enum.Parse(targetType, val.ToString()));
				}else{
					field.SetValue(ob,Convert.ChangeType(val,targetType));
				}
			}
		}
		else{
			if(ob == null){
				Debug.LogWarning("Object is null therefore not setting property or field value associated with itproperty :"+prop +" field :"+field);
				return;
			}

			if(prop!=null){
				prop.SetValue(ob,ApplyOperation(prop.GetValue(ob,null),effect.op,val,targetType),null);
			}
			else if (field != null){
				field.SetValue(ob,ApplyOperation(field.GetValue(ob),effect.op,val,targetType));
			}
			else{
				Debug.Log("Apply other effects");
			}

		}

	}
	/// <summary>
	/// Reads or updates a named string value in CacheManager. GET returns the stored value. PLUS
	/// and SET take their amount from a random roll, dice, a nested cached value or the literal
	/// val, in that order, update the store and return null.
	/// </summary>
	public static object GetCached(CachedVal effect)
	{
		string cachedKey = effect.fieldName.ToString();
	
		object val = effect.val;
		if(effect.op == ParameterEffect.EOperator.GET){
			return CacheManager.Get(cachedKey);
		}
		else if(effect.op == ParameterEffect.EOperator.PLUS){
			
			if(effect.random != null){
				val = GetRandom(effect.random);
			}
			else if (effect.dice !=null){
				val = GetDice(effect.dice);
			}
			else if (effect.cached !=null){
				val = GetCached(effect.cached);
			}
			//ADDING ON AN EXISTING VALUE
			if(effect.fieldName!=null && val!=null){
				// Both the stored text and the amount must parse as floats; a stored "10" plus an
				// amount of 5 is written back as "15".
				float newVal = float.Parse(CacheManager.Get(cachedKey)) + float.Parse(val.ToString());
				CacheManager.Set(cachedKey,""+newVal);
				Debug.Log(cachedKey + " Cached " + newVal);
			}

		}
		else if(effect.op == ParameterEffect.EOperator.SET){

			if(effect.random != null){
				val = GetRandom(effect.random);
			}
			else if (effect.dice !=null){
				val = GetDice(effect.dice);
			}
			else if (effect.cached !=null){
				
				val = GetCached(effect.cached);
			}

			if(effect.fieldName!=null && val!=null){
				CacheManager.Set(cachedKey,""+val);
				Debug.Log(cachedKey + " Cached " + val + " " +effect.random);
			}
		}
		
		return null;

	}	

	/// <summary>
	/// Rolls dice as described by roll and returns the total. The roll counts as the enemy's only
	/// when type is "enemy" in any letter case, and as the player's otherwise, including when type
	/// is empty. With show set, the individual rolls are queued on BufferManager.
	/// </summary>
	public static object GetDice(DiceVal dice){
		EDiceType type = EDiceType.Enemy;
		if(string.IsNullOrEmpty(dice.type)|| dice.type.ToLower()!="enemy"){
			type = EDiceType.Player;
		}
		DiceData diceResult = new DiceData(dice.roll);
		if(dice.show){
			DiceRollCached dc = new DiceRollCached(diceResult.diceRolls,type);
			BufferManager.Add(dc);
		}

		return diceResult.diceResult;
	}

	/// <summary>
	/// The int overload of Random.Range excludes its maximum, hence the +1: min 2 and max 4 give 2,
	/// 3 or 4.
	/// </summary>
	public static object GetRandom(RandomVal r){
		return UnityEngine.Random.Range((int)r.min,(int)r.max+1);
	}

	/// <summary>
	/// Reads a member named by a FieldVal. The instance is Player.current, the current game card or
	/// Game.current, depending on the target class; for any other class it is null, so only static
	/// members can be read. The FieldInfo or PropertyInfo is cached on the FieldVal after the first
	/// lookup.
	/// </summary>
	private static object GetOtherField(FieldVal field, object ob, Type outputType)
	{
	
	Type foundInClass = Type.GetType(field.target);
	
	if(foundInClass == typeof(Player)){
		ob = Player.current;
	}
	else if(foundInClass == typeof(Enemy)){
		ob = Game.current.GetGameCard();
	}
	else if(foundInClass == typeof(Game)){
		ob = Game.current;
	}
	else {
		ob = null;
	}
	Debug.Log( foundInClass + " "+ field);
	//Find the field or property 
	if(field.fieldInfo==null && field.propInfo==null){
		field.fieldInfo = foundInClass.GetField(field.fieldName);
	}
	
	object fieldItem = null;
	if(field.fieldInfo == null){
		if(field.propInfo == null){
			field.propInfo = foundInClass.GetProperty(field.fieldName);
		}
		if(field.propInfo !=null){
			fieldItem = field.propInfo.GetValue(ob,null);
		}
		else{
			Debug.LogError("comparison field "+field.fieldName +" on " + ob + " not found");
			return null;
		}
	}
	else{
		fieldItem = field.fieldInfo.GetValue(ob);
	}
	if(fieldItem == null){
		
		Debug.LogError("Comparison field value for "+field.fieldName +" on " + ob + " is null");
		return null;
	}
	if(field.op == ParameterEffect.EOperator.SET){
		Debug.LogError("Cannot use SET on a comparison field: "+field.fieldName);
		return null;
	}
	// When val is null, the member's own value is also the second operand, so PLUS doubles it and
	// GET returns it unchanged. With an int member of 7, PLUS with val 3 gives 10.
	return ApplyOperation(fieldItem,field.op,field.val ?? fieldItem,outputType);
	}
		
	/// <summary>
	/// Converts both values to outputFieldType and combines them in that type's arithmetic. Only
	/// int, float and double are handled; any other type logs an error and returns null. An
	/// operator a branch does not list logs an error and returns the converted start value
	/// unchanged.
	/// </summary>
	static object ApplyOperation(object startVal,ParameterEffect.EOperator op,object changeVal,Type outputFieldType){
		if(outputFieldType == typeof(int)){
			int change = (int)Convert.ChangeType(changeVal,typeof(int));
			int field = Convert.ToInt32(startVal);
			switch(op){
				case ParameterEffect.EOperator.DIVIDED_BY:{
					// Integer division truncates toward zero, so 7 divided by 2 gives 3, and a
					// zero change throws DivideByZeroException.
					field =field/ change;
				}
				break;
				case ParameterEffect.EOperator.MINUS:{
					field-= change;
				}
					break;
				case ParameterEffect.EOperator.PLUS:{
					field+= change;
				}
					break;
				case ParameterEffect.EOperator.TIMES:{
					field*= change;
				}
					break;
				case ParameterEffect.EOperator.GET:{
					field= field;
				}
				break;
				default:
					Debug.LogError("Unsupported operator: " + op);
					break;
			}
			return field;
		}
		else if(outputFieldType == typeof(float)){
			float change = (float)Convert.ChangeType(changeVal,typeof(float));
			float field = (float)Convert.ChangeType(startVal,typeof(float));
			switch(op){
				case ParameterEffect.EOperator.DIVIDED_BY:{
					field =field/ change;
				}
				break;
				case ParameterEffect.EOperator.MINUS:{
					field-= change;
				}
					break;
				case ParameterEffect.EOperator.PLUS:{
					field+= change;
				}
					break;
				case ParameterEffect.EOperator.TIMES:{
					field*= change;
				}
					break;
				default:
					Debug.LogError("Unsupported operator: " + op);
					break;
			}
			return field;
		}
		else if(outputFieldType == typeof(Double)){
			double change = (double)Convert.ChangeType(changeVal,typeof(double));
			double field = (double)Convert.ChangeType(startVal,typeof(double));
			switch(op){
				case ParameterEffect.EOperator.DIVIDED_BY:{
					field =field/ change;
				}
				break;
				case ParameterEffect.EOperator.MINUS:{
					field-= change;
				}
					break;
				case ParameterEffect.EOperator.PLUS:{
					field+= change;
				}
					break;
				case ParameterEffect.EOperator.TIMES:{
					field*= change;
				}
					break;
				default:
					Debug.LogError("Unsupported operator: " + op);
					break;
			}
			return field;
		}
		else{
			Debug.LogError("Unable to use: " + op + " on variable of type: "+outputFieldType);
		}
		return null;
	}
}
