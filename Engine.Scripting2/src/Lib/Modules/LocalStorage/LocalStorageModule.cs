/*
 * Builds a script-language module called LocalStorage that stores text under a partition and a
 * key. Its host bindings come from provide calls. Its public functions check the partition, and
 * the key where one is taken, with _isValidKey before calling the host, and raise an error if a
 * check fails. Values are written as JSON text with set. They are read back as an entry record
 * holding a version and a value, and get turns the value back into the requested type.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib.Modules.LocalStorage;

/// <summary>
/// The ModuleContext goes straight to InLanguageModule; the class supplies only Name and Source.
/// </summary>
public class LocalStorageModule(ModuleContext context) : InLanguageModule(context)
{
    protected override string Name => "LocalStorage";

    /// <summary>
    /// get accepts only stored entries whose version is '1' and raises 'Unknown version' for any
    /// other. A missing entry returns null before the version is checked. A value that does not
    /// deserialize to T also yields null, because tryDeserialize is used rather than deserialize.
    /// Example, if both names pass _isValidKey: get&lt;number&gt;('app.cache', 'count') with stored
    /// value '42' returns 42, and with stored value '"abc"' returns null. deleteAll and listKeys
    /// take no key, so they check only the partition. isValidKey exposes the same host check that
    /// every other function applies.
    /// </summary>
    protected override string Source =>
    @"
            private let _get              = provide<(partition: text, key: text) -> entry?>('get');
            private let _set              = provide<(partition: text, key: text, value: text) -> boolean>('set');
            private let _exists           = provide<(partition: text, key: text) -> boolean>('exists');
            private let _delete           = provide<(partition: text, key: text) -> boolean>('delete');
            private let _deleteAll        = provide<(partition: text) -> boolean>('deleteAll');
            private let _listKeys         = provide<(partition: text) -> text*>('listKeys');
            private let _isValidKey       = provide<(value: text) -> boolean>('isValidKey');

            type entry = { version: text, value: text }

            /**
                Retrieves the value associated with the given partition and key.
                Returns null if the value does not exist or if the value does not match the specified type.
            */
            function get<T>(partition: text, key: text): T? {
                if (_isValidKey(partition) == false):
                    error 'The partition value must be non-empty and contain only letters, digits, and symbols . and _';

                if (_isValidKey(key) == false):
                    error 'The key value must be non-empty and contain only letters and digits;'

                let data = _get(partition, key);

                if data is null:
                    return null;

                if data.version != '1':
                    error 'Unknown version;'

                return JSON.tryDeserialize<T>(data.value);
            }

            /**
                Stores the value with the given partition and key.
                Returns true if the operation was successful.
            */
            function set<T>(partition: text, key: text, value: T): boolean {
                if (_isValidKey(partition) == false):
                    error 'The partition value must be non-empty and contain only letters, digits, and symbols . and _';

                if (_isValidKey(key) == false):
                    error 'The key value must be non-empty and contain only letters and digits;'

                let serializedValue = JSON.Serialize(value);
                return _set(partition, key, serializedValue);
            }

            /** Returns true if any value exists for the given partition and key. */
            function exists(partition: text, key: text): boolean {
                if (_isValidKey(partition) == false):
                    error 'The partition value must be non-empty and contain only letters, digits, and symbols . and _';

                if (_isValidKey(key) == false):
                    error 'The key value must be non-empty and contain only letters and digits;'

                return _exists(partition, key);
            }

            /**
                Removes the value associated with the given partition and key.
                Returns true if a value was removed.
            */
            function delete(partition: text, key: text): boolean {
                if (_isValidKey(partition) == false):
                    error 'The partition value must be non-empty and contain only letters, digits, and symbols . and _';

                if (_isValidKey(key) == false):
                    error 'The key value must be non-empty and contain only letters and digits;'

                return _delete(partition, key);
            }

            /**
                Removes all values associated with the given partition.
                Returns true if any value was removed.
            */
            function deleteAll(partition: text): boolean {
                if (_isValidKey(partition) == false):
                    error 'The partition value must be non-empty and contain only letters, digits, and symbols . and _';

                return _deleteAll(partition);
            }

            /** Returns all keys associated with the given partition. */
            function listKeys(partition: text): text* {
                if (_isValidKey(partition) == false):
                    error 'The partition value must be non-empty and contain only letters, digits, and symbols . and _';

                return _listKeys(partition);
            }

            /**
                Returns true if given key value is valid.
                A valid partition or key value may only contain A-Z letters, symbols '_' and '.', and digits 0-9.
                It must also be non-empty and have a maximum length of 255 characters.
             */
            function isValidKey(key: text): boolean {
                return _isValidKey(key);
            }
        ";
}
