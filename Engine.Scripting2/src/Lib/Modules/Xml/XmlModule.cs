/*
 * Defines an in-language XML module written as script source. The source declares records for
 * qualified names, attributes, elements and documents, binds host-provided parse and print through
 * provide, and adds script helpers for navigating and building trees. The navigation helpers
 * accept a null element and return an empty sequence or null instead of failing. getDescendants
 * yields the element itself first, then recurses depth-first through its children with collect,
 * which comes from the opened Seq module.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib.Modules.Xml
{
    /// <summary>
    /// Passes moduleContext straight to InLanguageModule; the class adds only a name and the source
    /// text.
    /// </summary>
    public class XmlModule(ModuleContext moduleContext)  : InLanguageModule(moduleContext)
    {
        protected override string Name => "XML";
        
        /// <summary>
        /// Element declares no elements field, so the helpers test 'is Container' before reading
        /// children, while element() always adds one. For example, element('item', attribute('id',
        /// '7'), 'a', 'b') gives name { localName: 'item', namespace: '' }, one attribute, no child
        /// elements and value 'ab', because text parts are joined with ''. A plain text name gets
        /// namespace '' rather than null, so it differs from qualifiedName(null, 'item').
        /// </summary>
        protected override string Source =>
        @"

open Seq;

type QName     = { namespace: text?, localName: text };
type Attribute = { type: 'attribute', name: QName, value: text }
type Element   = { type: 'element', name: QName, attributes: Attribute*, value: text? }
type Document  = { root: Element }

type Container = { elements: Element* }

type Node      = Element | Attribute | text;

private let _parse = provide<text -> Document>('parse');
private let _print = provide<Document -> text>('print');

/** Parses an XML document from the given text. */
function parse(value: text) => _parse(value);

/** Converts an XML document to its textual representation. */
function print(doc: Document) => _print(doc);

/** Yields the given element and all its descendant elements (children, children of children, etc.). */
function getDescendants(self el: Element): Element* {
    yield el;
    
    if el is Container {
        yield from el.elements.collect(getDescendants);
    }
}

/** Returns all child elements of the given element that have the specified local name. */
function getNamedChildren(self el: Element?, localName: text): Element* {
    if el != null and el is Container {
        return el.elements.filter(e => e.name.localName == localName);
    }
    return [];
}

/** Returns the first child element of the given element that has the specified local name, or null if none is found. */
function getNamedChild(self el: Element?, localName: text): Element? {
    return getNamedChildren(el, localName).firstOrNull();
}

/** Returns the first attribute of the given element that has the specified local name, or null if none is found. */
function getNamedAttribute(self el: Element?, localName: text): Attribute? {
    if el == null {
        return null;
    }
    return el.attributes.filter(e => e.name.localName == localName).firstOrNull();
}

/** Returns all child elements of the given element. */
function getChildren(self el: Element?): Element* {
    if el != null and el is Container {
        return el.elements;
    }
    return [];
}

/** Converts a text or QName to a QName. */
private function toQName(name: text | QName): QName {
    return case when name is text
                then { localName: name, namespace: '' }
                else name;
}

/** Creates an XML document with the given root element. */
function document(root: Element) {
    return { root };
}

/** Creates an XML element with the given name, attributes, child elements and text content. */
function element(name: text | QName, ...contents: Node*): Element {
    return {
        type:       'element',
        name:       toQName(name),
        elements:   contents as c where c is Element,
        attributes: contents as c where c is Attribute,
        value:      join(contents as c where c is text, '')
    }
}

/** Creates an XML attribute with the given name and value. */
function attribute(name: text | QName, value: text): Attribute {
    return { type: 'attribute', name: toQName(name), value };
}

/** Creates a qualified name with the given namespace and local name. */
function qualifiedName(namespace: text?, localName: text): QName {
    return { namespace, localName };
}
        ";
    }
}
